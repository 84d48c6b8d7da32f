namespace Core.Interface
{
    public interface IPurchaseble
    {
        /// <summary>
        /// Source is optional and defaults to MoneySource.Unknown when omitted.
        /// </summary>
        void Purchase(int price, MoneyType typeMoney, MoneySource source = MoneySource.Unknown);
    }
}
