using UnityEngine;

// интерфейс UI, к которому летят частицы наград модальных окон
public interface IUITargetPosition
{
	Transform GetTargetPosition(ModalParticlesData.ParticlesTargertTransform targetTransform);
}
