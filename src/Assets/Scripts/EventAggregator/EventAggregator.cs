using UnityEngine;

public static class EventAggregator
{
    // покупка прошла проверку
    public static readonly AggregatedEvent<PurchaseData> SuccessfullValidationProduct = new AggregatedEvent<PurchaseData>();
    // полёт частиц из модального окна: откуда и к какому элементу интерфейса
    public static readonly AggregatedEvent<Vector3, ModalParticlesData.ParticlesTargertTransform> ModalParticlesEmit = new AggregatedEvent<Vector3, ModalParticlesData.ParticlesTargertTransform>();
}
