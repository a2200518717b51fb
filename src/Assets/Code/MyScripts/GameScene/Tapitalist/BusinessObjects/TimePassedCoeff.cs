namespace Tapitalist
{
    /// <summary>
    /// A stretch of the time passed while the game was closed, with the boosters' coefficients during it.
    /// </summary>
    public class TimePassedCoeff
    {
        // множитель дохода (бустеры 100% и 300%)
        public float incomeCoeff;
        // множитель скорости (бустер ускорения booster2X)
        public float speedCoeff;
        // длительность отрезка в секундах
        public float time;

        public void Initialize(float incomeCoeff, float speedCoeff, float time)
        {
            this.incomeCoeff = incomeCoeff;
            this.speedCoeff = speedCoeff;
            this.time = time;
        }
    }
}
