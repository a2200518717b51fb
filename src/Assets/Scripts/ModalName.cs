// имя модального окна: элемент очереди GameLoader.modalsQueue, по нему ModalManager показывает окно
public enum ModalName
{
	Booster2XFaster,	// бустеры первыми: GameLoader.SetUpBoosterModal проверяет (int)index > 2
	Booster100Percents,
	Booster300Percents,
	GreetingModal,
	PrizeEveryday,
	UpdateGameModal,
	TermsOfUseModal,
	BuyBusinessModal1,
	BuyBusinessModal2,
	BuyBusinessModal3,
	BuyingProsseccModal,
	UpgradeBusinessModal,
	ManagerSetBusiness,
	ManagerBuyWalletModal_1,
	FullWallet,
	OverfullWallet,
	FreeGold,
	NewPlayerLevel,
	NewLevelStar,
	NextLevel,
	FullLevel,
	LastLevel,
	ShopModal,
	SellOutModal,
	InfoZero,
	ZeroConfirm,
	ZeroCongratulations,
	OilEventFinalModal,
	RunEventTutorial,
	RateGameModal,		// окна подсказок TipsController
	ResetGameModal,
	FacebookJoinModal,
	SellStuff,			// продажа вещи из футера домашней локации (SellStuff)
	ApologyModal		// извинение со ссылкой в банк (ApologyModal закрывается через CloseModal)
}
