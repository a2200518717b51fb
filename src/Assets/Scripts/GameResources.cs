/*
 * Loads sprites, materials and sounds from Resources and plays sound effects and music. The first
 * instance becomes Instance and later copies destroy themselves, but nothing is loaded until
 * Initialize runs, so it must come before any getter or play method. Initialize fills the sprite
 * arrays from fixed path tables. It loads manager portraits by index over the manager enum, and
 * business icons and sounds by enum name. Finally it finds the Sound and Music child sources.
 * Effects and music share one mute switch.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Tapitalist;

// спрайты, материалы и звуки игры (Resources), проигрывание звуков и музыки
public class GameResources : MonoBehaviour
{
	public enum SoundsType
	{
		Click,
		ModalOpened,
		ModalClosed,
		SpendBucks,
		SpendGold,
		BucksAdded,
		GoldAdded,
		Greeting,
		HelloTutorial,
		DevelopmentFinished,
		buildingUpgrade,
		mainTheme,
		homeLocationTheme
	}

	static private GameResources _instance;
	static public GameResources Instance
	{
		get { return _instance; }
	}

	// 0 - неактивная кнопка, 1 - активная
	static private readonly string[] btnSpritesPaths = { "Sprites/Buttons/buttonInactive", "Sprites/Buttons/buttonActive" };
	static private readonly string[] locationSpritePaths =
	{
		"Sprites/Location/buildingBar",			// 0 - полоска строительства
		"Sprites/Location/profitBar",			// 1 - полоска дохода
		"Sprites/Location/buildingBarBooster",	// 2 - полоска строительства с ускорителем
		"Sprites/Location/profitBarBooster",	// 3 - полоска дохода с ускорителем
		"Sprites/Location/lockClosed",			// 4 - замок: не хватает денег
		"Sprites/Location/lockWaiting",			// 5 - замок: сначала открыть первый бизнес
		"Sprites/Location/lockOpen"				// 6 - замок: можно открыть
	};
	// 0 - кошелёк менеджера, 1 - полный кошелёк
	static private readonly string[] managerWalletSpritePaths = { "Sprites/Managers/wallet", "Sprites/Managers/walletFull" };
	// 0 - можно купить, 1 - не хватает денег
	static private readonly string[] stuffBuyButtonsPaths = { "Sprites/Market/buyButton", "Sprites/Market/buyButtonDisabled" };

	public Sprite[] btnSprites;
	public Sprite[] locationSprite;
	public Sprite[] managersSprite;	// по Manager.number
	public Sprite[] managerWalletSprite;
	public Sprite[] stuffBuyButtons;
	public Sprite dollarSprite;
	public Material defaultSpriteMaterial;
	public Material grayScaleMaterial;

	private Dictionary<Business.Name, Sprite> businessIcons = new Dictionary<Business.Name, Sprite>();
	private Dictionary<SoundsType, AudioClip> sounds = new Dictionary<SoundsType, AudioClip>();
	private AudioSource soundSource;
	private AudioSource musicSource;

	void Awake()
	{
		if (_instance != null && _instance != this)
		{
			Destroy(gameObject);
			return;
		}
		_instance = this;
	}

	public void Initialize()
	{
		btnSprites = LoadSprites(btnSpritesPaths);
		locationSprite = LoadSprites(locationSpritePaths);
		managerWalletSprite = LoadSprites(managerWalletSpritePaths);
		stuffBuyButtons = LoadSprites(stuffBuyButtonsPaths);

		// One sprite per Manager.Name value, loaded as manager0, manager1 and so on, so the file
		// numbers follow the enum's order; a missing file leaves a null entry.
		managersSprite = new Sprite[Enum.GetValues(typeof(Manager.Name)).Length];
		for (int i = 0; i < managersSprite.Length; i++)
		{
			managersSprite[i] = Resources.Load<Sprite>("Sprites/Managers/manager" + i);
		}

		foreach (Business.Name name in Enum.GetValues(typeof(Business.Name)))
		{
			// Each Business.Name loads a file of exactly that name, so renaming an enum member
			// needs a matching file.
			businessIcons[name] = Resources.Load<Sprite>("Sprites/BusinessIcons/" + name);
		}

		dollarSprite = Resources.Load<Sprite>("Sprites/dollar");
		defaultSpriteMaterial = new Material(Shader.Find("Sprites/Default"));
		grayScaleMaterial = new Material(Shader.Find("Sprites/GrayScale"));

		foreach (SoundsType type in Enum.GetValues(typeof(SoundsType)))
		{
			// Each SoundsType loads the clip named like the member, e.g. mainTheme from
			// Sounds/mainTheme; music and effects come from this one table.
			sounds[type] = Resources.Load<AudioClip>("Sounds/" + type);
		}

		soundSource = transform.Find("Sound").GetComponent<AudioSource>();
		musicSource = transform.Find("Music").GetComponent<AudioSource>();
		musicSource.loop = true;
	}

	private Sprite[] LoadSprites(string[] paths)
	{
		Sprite[] sprites = new Sprite[paths.Length];
		for (int i = 0; i < paths.Length; i++)
		{
			sprites[i] = Resources.Load<Sprite>(paths[i]);
		}
		return sprites;
	}

	public Sprite GetBusinessIconByName(Business.Name name)
	{
		// Every Business.Name is loaded by Initialize, so before Initialize this lookup throws
		// KeyNotFoundException.
		return businessIcons[name];
	}

	public void PlaySound(SoundsType type)
	{
		PlaySound(sounds[type]);
	}

	public void PlaySound(AudioClip clip)
	{
		// A muted source skips the one-shot entirely.
		if (!soundSource.mute)
		{
			soundSource.PlayOneShot(clip);
		}
	}

	public void PlayMusic(SoundsType type)
	{
		// Asking again for the clip that is already playing does nothing, so repeated calls do not
		// restart the theme.
		if (musicSource.clip == sounds[type] && musicSource.isPlaying)
		{
			return;
		}
		musicSource.clip = sounds[type];
		musicSource.Play();
	}

	// звук включается и выключается в настройках
	public void SetSoundActive(bool isActive)
	{
		// One setting mutes both sources; muted music keeps playing silently and can be heard
		// again without a restart.
		soundSource.mute = !isActive;
		musicSource.mute = !isActive;
	}
}
