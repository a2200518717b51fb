/*
 * Keeps a map from grid cells to the home objects that occupy them, and for each object a list of
 * other objects found in cells around it. Both are rebuilt whenever BaseHomeObject raises its
 * maintenance event. HandleMaintance first erases any earlier entries for the object, so moves and
 * removals leave no stale cells. For added objects it then writes the footprint and scans outward
 * from its edges. The subscription lasts from Awake to OnDestroy.
 */
using UnityEngine;
using System.Collections.Generic;

public class DrawOrderController : MonoBehaviour
{
	private Dictionary<Structures.Position, BaseHomeObject> objectsList = new Dictionary<Structures.Position, BaseHomeObject>();
	private Dictionary<BaseHomeObject, List<BaseHomeObject>> dictOfLists = new Dictionary<BaseHomeObject, List<BaseHomeObject>>();
    
	private void Awake ()
	{
        BaseHomeObject.buildingMaintance += HandleMaintance;
	}
    
    private void HandleMaintance(BaseHomeObject newObject, bool isAdded)
    {
        int lenght = newObject.GetTilesLenght();
        int width = newObject.GetTilesWidth();
        int i = newObject.GetPosition().I;
        int j = newObject.GetPosition().J;
        int height = newObject.GetHeight();
        dictOfLists.Remove(newObject);
        // Keys are copied into a new list because removing from a Dictionary while enumerating it
        // would throw.
        foreach (Structures.Position position in new List<Structures.Position>(objectsList.Keys))
        {
            if (objectsList[position] == newObject)
            {
                objectsList.Remove(position);
            }
        }
        if (!isAdded)
        {
            return;
        }
        for (int l = 0; l < lenght; l++)
        {
            for (int m = 0; m < width; m++)
            {
                if (objectsList.ContainsKey(new Structures.Position(i - m + l, j + l)))
                {
                    Debug.LogWarning("Already in dictionary, removing old");
                    objectsList.Remove(new Structures.Position(i - m + l, j + l));
                }
                objectsList[new Structures.Position(i - m + l, j + l)] = newObject;
                if (!dictOfLists.ContainsKey(newObject))
                {
                    dictOfLists[newObject] = new List<BaseHomeObject>();
                }
            }
        }


        // Along the length edge, each cell (i+l, j+l) collects the occupants of the cells below it
        // in J, up to height-1 steps. It then collects the occupants of every further cell along
        // I, up to 69, at the same J.
        for (int l = 0; l < lenght; l++)
        {
            int x = i + l;
            int y = j + l;
            for (int h = 1; h < height; h++)
            {
                if (objectsList.ContainsKey(new Structures.Position(x, y - h)))
                {
                    // No duplicate check is made, so an object spanning several scanned cells is
                    // added once per cell hit.
                    dictOfLists[newObject].Add(objectsList[new Structures.Position(x, y - h)]);
                }
            }
            x++;
            while(x < 70)
            {
                if (objectsList.ContainsKey(new Structures.Position(x, y)))
                {
                    dictOfLists[newObject].Add(objectsList[new Structures.Position(x, y)]);
                }
                x++;
            }
        }

        for (int m = 0; m < width; m++)
        {
            int x = i - m;
            int y = j;
            for (int h = 1; h < height; h++)
            {
                if (objectsList.ContainsKey(new Structures.Position(x, y - h)))
                {
                    dictOfLists[newObject].Add(objectsList[new Structures.Position(x, y - h)]);
                }
            }
            x--;
            y--;
            while (x > 0 && y > 0)
            {
                if (objectsList.ContainsKey(new Structures.Position(x, y)))
                {
                    dictOfLists[newObject].Add(objectsList[new Structures.Position(x, y)]);
                }
                x--;
                y--;
            }
        }
        print("" + newObject.name + " " + dictOfLists[newObject].Count);
    }

    private void OnDestroy()
    {
        BaseHomeObject.buildingMaintance -= HandleMaintance;
    }
}
