/*
 * Holds one level's progress (businesses activated, expenditure, stars, gold paid) and announces
 * changes through static events. The three property setters store the new value and then notify
 * subscribers, while the constructor fills the same state silently.
 */
using System.Xml.Serialization;
using UnityEngine;

[System.Serializable]
public class GameLevel
{

    /// <summary>
    /// Carries the number of the GameLevel that raised the event, not the count of activated
    /// businesses.
    /// </summary>
    public class BusinessActivatedEventArgs : System.EventArgs
    {
        protected int number;
        public BusinessActivatedEventArgs(int number)
        {
            this.number = number;
        }

        public int Value { get { return this.number; } }
    }


    public delegate void GameLevelActivatedBusinessHandler(object sender, BusinessActivatedEventArgs e);
    /// <summary>
    /// These events are static, so every GameLevel raises the same ones and handlers must tell
    /// levels apart by sender. The setters raise them on each assignment, even when the value is
    /// unchanged.
    /// </summary>
    public static event GameLevelActivatedBusinessHandler BusinessActivated;

    public delegate void GameLevelExpenditureHandler(object sender, System.EventArgs e);
    public static event GameLevelExpenditureHandler ExpenditureChanged;

    public delegate void GameLevelStarsHandler(object sender, System.EventArgs e);
    public static event GameLevelStarsHandler StarsUpdated;


    public readonly int number;
    public readonly string name;
    public int activated;
    public int goldPaid;
    public int ActivatedBusinesses {
        get{ return activatedBusinesses; }
        // Sends the analytics call before storing the value, then raises BusinessActivated with
        // this level's number.
        set{
            GameAnalytics.Instance.SendOpenBusinessProperty();
            activatedBusinesses = value;
            if (BusinessActivated != null)
                BusinessActivated(this, new BusinessActivatedEventArgs(number));
        }
    }
    [SerializeField]
    private int activatedBusinesses;
    public long Expenditure {
        get{ return expenditure; }
        set{
            expenditure = value;
            if (ExpenditureChanged != null)
                ExpenditureChanged(this, System.EventArgs.Empty);
        }
    }
    [SerializeField]
    private long expenditure;
    public int Stars { 
        get { return stars; } 
        set {
            stars = value;
            if (StarsUpdated != null)
                StarsUpdated(this, System.EventArgs.Empty);
        }
    }

    [SerializeField]
    private int stars;
    public readonly Level[] starLevels;






    public GameLevel(int number, string name, int activated, int goldPaid,
        long expenditure, int stars, Level[] starLevels, int activatedBusinesses)
    {
        this.number = number;
        this.name = name;
        this.activated = activated;
        this.goldPaid = goldPaid;
        this.expenditure = expenditure;
        this.stars = stars;
        this.starLevels = starLevels;
        this.activatedBusinesses = activatedBusinesses;
    }


}
