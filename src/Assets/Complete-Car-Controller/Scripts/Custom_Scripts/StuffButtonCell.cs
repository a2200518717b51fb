/*
 * One footer cell for a purchased item. Initialize stores the item and sorts it as a tile (tiles
 * and bushes) or a building. It wires the cell's own tap to placement and a child sell button to
 * the sell modal, then loads the picture and count. A tap asks the home scene's grass or build
 * tool to place the item, unless either tool is already busy. Remove puts an item still marked as
 * selling back to available, raises stuffSold and saves all stuff, then destroys the cell.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Structures;
using Tapitalist;

public class StuffButtonCell : MonoBehaviour {
    public static event Action<int, StuffType> stuffSold;      //проданная вещь возвращается в магазин

    public Stuff stuff { get; private set; }

    private StuffType stuffType;
    private Text quantityText;

    public void Initialize (Stuff stuff) {
        this.stuff = stuff;
        stuffType = (stuff.category == Stuff.Category.Tile || stuff.category == Stuff.Category.Bush) ? StuffType.tile : StuffType.building;
        GetComponent<Button> ().onClick.AddListener (ButtonPressed);
        Button sellButton = transform.Find ("SellButton").GetComponent<Button> ();
        sellButton.onClick.AddListener (SellButtonPressed);
        // Decor counts as a building here but still gets no sell button.
        sellButton.gameObject.SetActive (stuffType == StuffType.building && stuff.category != Stuff.Category.Decor);    //продаются только здания
        string path = "Market/";
        // Picture path: decor under Market/Decor/, tiles and bushes under Market/Tile/, other
        // buildings directly under Market/, each named by structureId.
        if (stuff.category == Stuff.Category.Decor) {
            path += "Decor/";
        } else if (stuffType == StuffType.tile) {
            path += "Tile/";
        }
        transform.Find ("StuffImage").GetComponent<Image> ().sprite = Resources.Load<Sprite> (path + stuff.structureId);
        quantityText = transform.Find ("QuantityText").GetComponent<Text> ();
        // Only decor shows its count, but UpdateQuantity writes the text for every item.
        quantityText.gameObject.SetActive (stuff.category == Stuff.Category.Decor);
        UpdateQuantity ();
    }

    public void UpdateQuantity () {
        quantityText.text = stuff.quantity.ToString ();
    }

    void ButtonPressed () {
        if (HomeManager.Instance.buildScript.isBusy || HomeManager.Instance.grassScript.isBusy)
            return;
        GameResources.Instance.PlaySound (GameResources.SoundsType.Click);
        if (stuffType == StuffType.tile) {
            // Bushes are placed as bush tiles; every other tile goes down as road.
            HomeManager.Instance.grassScript.Place (stuff.structureId, stuff.category == Stuff.Category.Bush ? TileBehaviour.TileBaseType.bushes : TileBehaviour.TileBaseType.road);
        } else {
            HomeManager.Instance.buildScript.Place (stuff.structureId);
        }
    }

    void SellButtonPressed () {
        GameResources.Instance.PlaySound (GameResources.SoundsType.Click);
        UIHomeLocation.Instance.currentStuffSignal = stuff;
        GameLoader.Instance.ShowModal (ModalName.SellStuff);
    }

    public void Remove () {     //вещь ушла из футера: размещена или продана
        // Only an item in selling status is returned and saved; any other item just loses its
        // cell.
        if (stuff.purchased == PurchseStatus.selling) {
            stuff.purchased = PurchseStatus.available;
            if (stuffSold != null)
                stuffSold (stuff.structureId, stuffType);
            GameLoader.Instance.StuffFullSave ();
        }
        Destroy (gameObject);
    }
}
