namespace UI.Interfaces
{
    public interface IStatsUpdate
    {
        /// <summary>
        /// Receives an action for the car with the given carId.
        /// </summary>
        void AcceptAction(int carId);
    }
}
