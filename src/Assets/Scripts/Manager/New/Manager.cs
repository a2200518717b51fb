/*
 * Serializable data for one manager: price, gold price, capacity, money box and purchase value.
 * Attachment to a business is a flag that the businessName setter raises and that
 * RemoveRelationWithBizz or DissmisManager clears. Hire and DissmisManager also update the shared
 * GameLoader state: the business entry and the player balance. A static switch maps each name to
 * the index of the city where it is found.
 */
using UnityEngine;
using Tapitalist;
using System;

/// <summary>
/// Contains data of manager for each business.
/// </summary>
[Serializable]
public class Manager {
    /// <summary>
    /// Members without explicit values number 0 to 29, six per city in the switch below.
    /// </summary>
    public enum Name { Mustard, Donut, Sesame, Vanilla, Peperoni, Wasabi, 
        Figaro, Cleanberg, Clincher, Fuelman, Beepman, Wheelman, 
        TrippleDouble, Wallberg, Baseman, Sniper, Melon, Speedy, 
        Sam, Billi, Black, Guns, Сroupier, Rouge, 
        Anonymous, Bond, Bangbang, Ripley, Nefario, Yn,
        /// <summary>
        /// The three negative members have no case below, so they fall to the default branch.
        /// </summary>
        OilyGuy = -1, Stonefeller = -2, MrMocker = -3 }

    // значения purchased: купленные кошельки менеджера
    public enum PurchaseState { Bronze = 1, Gold = 2 }

    /// <summary>
    /// The business name is not set here, so a new manager starts unattached.
    /// </summary>
    public Manager(Name name, int number, int category, long capacity, long price, int priceGold, long moneyBox, int purchased) {
        this.name = name;
        this.number = number;
        this.category = category;
        this.capacity = capacity;
        this.price = price;
        this.priceGold = priceGold;
        this.moneyBox = moneyBox;
        this.purchased = purchased;
    }

    public Name name;
    public int number;
    public int category;
    public long capacity;
    public long moneyBox;
    public long price;

    public int priceGold;
    public int purchased;

    private Business.Name _businessName;
	private bool isAttachedToBizz;

    /// <summary>
    /// Any assignment marks the manager attached; the getter still returns the last business after
    /// detaching.
    /// </summary>
    public Business.Name businessName {
        get {
            return _businessName;
        }
        set {
            _businessName = value;
			isAttachedToBizz = true;
        }
    }

	public bool IsAttachedToBizz {
		get {
			return isAttachedToBizz;
		}
	}

	/// <summary>
	/// Clears only the flag; the stored business name is kept.
	/// </summary>
	public void RemoveRelationWithBizz() {
		isAttachedToBizz = false;
	}

    public override string ToString() {
        return string.Format("Name: {0}, Category: {1}, Capacity: {2}, Moneybox: {3}, Price: {4}, Purchased: {5}",
            name, category, capacity, moneyBox, price, purchased);
    }

    #region Public Methods

	/// <summary>
	/// Hire this manager to concrete business.
	/// </summary>
	/// <param name="businessName">Business name.</param>
    public void Hire(Business.Name businessName) {
        // Sets this side first via the setter, then writes this manager's name into the business
        // looked up by the same name.
        this.businessName = businessName;
        GameLoader.Instance.businesses[businessName].managerName = this.name;
    }

	/// <summary>
	/// Dissmis the manager.
	/// </summary>
    public void DissmisManager() {
        // The money box is added to the player balance but is not reset here.
        GameLoader.Instance.player.Balance += moneyBox;
        // Uses the business name from the last assignment to find the business to detach.
        GameLoader.Instance.businesses[this.businessName].RemoveRelationWithManager();

		isAttachedToBizz = false;
    }

	/// <summary>
	/// Returns index of main city, which this manager has been found.
	/// _____loc_0_______loc_1________loc_2________loc_3_______loc_4_______loc_5
	/// |Burger| |Car wash|   |Casino|   |Spaceport|  |Aquatorium|  |unlimited|
	/// </summary>
	/// <returns>The manager main city index.</returns>
	/// <param name="managerName">Manager name.</param>
	public static int GetManagerMainCityIndex(Manager.Name managerName) {
		// Example: Figaro falls in the second group and returns 1.
		switch (managerName) {
		case Manager.Name.Mustard:
		case Manager.Name.Donut:
		case Manager.Name.Sesame:
		case Manager.Name.Vanilla:
		case Manager.Name.Peperoni:
		case Manager.Name.Wasabi:
			return 0;
		
		case Manager.Name.Figaro:
		case Manager.Name.Cleanberg:
		case Manager.Name.Clincher:
		case Manager.Name.Fuelman:
		case Manager.Name.Beepman:
		case Manager.Name.Wheelman:
			return 1;

		case Manager.Name.TrippleDouble:
		case Manager.Name.Wallberg:
		case Manager.Name.Baseman:
		case Manager.Name.Sniper:
		case Manager.Name.Melon:
		case Manager.Name.Speedy:
			return 2;

		case Manager.Name.Sam:
		case Manager.Name.Billi:
		case Manager.Name.Black:
		case Manager.Name.Guns:
		case Manager.Name.Сroupier:
		case Manager.Name.Rouge:
			return 3;

		case Manager.Name.Anonymous:
		case Manager.Name.Bond:
		case Manager.Name.Bangbang:
		case Manager.Name.Ripley:
		case Manager.Name.Nefario:
		case Manager.Name.Yn:
			return 4;
			
		// Unlisted names log a warning and count as city 0.
		default:
			Debug.LogWarning("Manager is not on the list!");
			return 0;
		}
	}
    #endregion
}
