/*
 * Holds one purchasable structure as a serializable record of its id, price and gold price,
 * purchase status, positions, quantity and category. The constructor sets every field except
 * grassType, and the readonly fields stay fixed afterwards.
 */
using System.Collections.Generic;
using System;

[Serializable]
public class Stuff {
    public readonly int structureId;
    public long price;
    public readonly int goldPrice;
    public Structures.PurchseStatus purchased;
    /// <summary>
    /// The constructor replaces this empty list with the caller's list, so both share it, and a
    /// null argument leaves position null.
    /// </summary>
    public List<Structures.Position> position = new List<Structures.Position>();
    public readonly int grassType;
    public readonly Category category;
    public int quantity;

    /// <summary>
    /// None is -1, and the rest count up from Trailer at 0 to Plane at 15.
    /// </summary>
    public enum Category { None = -1, Trailer, Motorbike, Car, Homestad, Gym,
        SwimmingPool, EntertainmentArea, Minibar, SecurityService, Boat, Decor,
        Tile, Bush, Chopper, Android, Plane }

    // диапазоны structureId: дороги и кусты [StartDecor, EndDecor), трейлер 1200
    public enum StuffID { StartDecor = 701, EndDecor = 900, Trailer = 1200 }

    public Stuff (int id, long price, int goldPrice, Structures.PurchseStatus purchased,
                  List<Structures.Position> position, int quantity, Category category) {
        structureId = id;
        this.price = price;
        this.goldPrice = goldPrice;
        this.purchased = purchased;
        this.position = position;
        this.quantity = quantity;
        this.category = category;
    }

    public override string ToString() {
        return string.Format ("Id: {0}, Price: {1}, Purchased: {2}", this.structureId, this.price, this.purchased);
    }
}
