using System;
using UnityEngine;
using Structures;

public class BaseHomeObject : MonoBehaviour
{
	public static event Action<BaseHomeObject, bool> buildingMaintance;	// здание поставлено на локацию / убрано с неё

	[SerializeField]
	protected int tilesLenght = 1;		// ячеек вдоль (I + 1, J + 1)
	[SerializeField]
	protected int tilesWidth = 1;		// ячеек вдоль (I - 1, J)
	[SerializeField]
	protected int height = 1;			// высота в ячейках, для очерёдности отрисовки
	protected Position position;		// опорная (верхняя) ячейка
	private int structureId;
	private SpriteRenderer[] renderers;
	private const int ORDER_STEP = 10;

	protected virtual void Awake()
	{
		// префаб назван по id вещи в конфиге ("702", копия - "702(Clone)")
		structureId = int.Parse (name.Replace ("(Clone)", string.Empty));
		renderers = GetComponentsInChildren<SpriteRenderer> (true);
	}

	public int GetStructureId()
	{
		return structureId;
	}

	public Position GetPosition()
	{
		return position;
	}

	public int GetTilesLenght()
	{
		return tilesLenght;
	}

	public int GetTilesWidth()
	{
		return tilesWidth;
	}

	public int GetHeight()
	{
		return height;
	}

	public void ChangeDrawOrder()
	{
		// чем ниже на экране передняя ячейка объекта, тем позже он рисуется
		int order = (2 * position.J - position.I + tilesLenght + tilesWidth - 2) * ORDER_STEP;
		for (int i = 0; i < renderers.Length; i++) {
			renderers [i].sortingOrder = order + i;
		}
	}

	protected void Maintance(bool isAdded)
	{
		if (buildingMaintance != null) {
			buildingMaintance (this, isAdded);
		}
	}
}
