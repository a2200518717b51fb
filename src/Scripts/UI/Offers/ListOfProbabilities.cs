/*
 * Chooses the probability set for a draw from a table loaded from JSON. The first four rows apply
 * once each to draws 0 to 3, and later draws cycle through the remaining rows. The real draw count
 * is saved in PlayerPrefs, and a separate temporary counter, seeded from it once, drives lookups.
 * ParseData must run before any lookup.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

public static class ListOfProbabilities
{
    static List<Probabilities> chanceList = null;
    static List<Probabilities> firstChances = null;

    private static bool isDrawCountLoaded;
    public static int drawCount
    {
        get
        {
            // Loads lazily on first read, and copies the saved value into tempDrawCount only at
            // that moment.
            if (!isDrawCountLoaded)
            {
                _drawCount = PlayerPrefs.GetInt(DRAW_COUNT_SAVE, 0);
                tempDrawCount = _drawCount;
                isDrawCountLoaded = true;
            }

            return _drawCount;
        }
        private set
        {
            _drawCount = value;
            PlayerPrefs.SetInt(DRAW_COUNT_SAVE, _drawCount);
        }
    }

    static int tempDrawCount;
    static int _drawCount;
    const string DRAW_COUNT_SAVE = "drawCountSave";
    const int FIRST_CHANCES_COUNT = 4;


    private static Probabilities GetProbabilities(int tryCount)
    {
        if (tryCount < FIRST_CHANCES_COUNT)
        {
            return firstChances[tryCount];
        }
        // For example, with three cycling rows, draw 9 gives (9 - 4) % 3 = 2.
        return chanceList[(tryCount - FIRST_CHANCES_COUNT) % chanceList.Count];
    }

    public static Probabilities GetCurrentProbabilities()
    {
        if(!isDrawCountLoaded)
        {
            // Reading drawCount runs the lazy load, which also seeds tempDrawCount.
            tempDrawCount = drawCount;
        }
        return GetProbabilities(tempDrawCount);
    }

    public static void IncreaseDrawCount()
    {
        drawCount++;
    }

    public static void IncreaseTempDrawCount()
    {
        tempDrawCount++;
    }

    public static void ParseData(SimpleJSON.JSONNode data)
    {
        int dataLength = data.Count;
        firstChances = new List<Probabilities>();
        chanceList = new List<Probabilities>();

        for (int i = 0; i < dataLength; i++)
        {
            Probabilities probability = new Probabilities(
                data[i][0], data[i][1], data[i][2], data[i][3], data[i][4]);

            // Rows 0 to 3 keep their index as their draw number.
            if (i < FIRST_CHANCES_COUNT)
            {
                firstChances.Add(probability);
            }
            else
            {
                chanceList.Add(probability);
            }
        }
    }
}
