// данные частиц наград модальных окон
public class ModalParticlesData
{
	// куда летят частицы; индекс в массивах целей UICanvas/UIHomeLocation и материалов ModalParticlesBehaviour
	public enum ParticlesTargertTransform
	{
		Cash,
		Gold,
		Bank,
		GoldBankButton,
		FullWallet,
		BottomLeft
	}
}
