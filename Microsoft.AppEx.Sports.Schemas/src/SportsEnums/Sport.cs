namespace Microsoft.AppEx.Sports.SportsEnums
{
    /// <summary>
    /// Sports; a league's id starts with its sport's name (NFL_US is NFL).
    /// </summary>
    public enum Sport
    {
        None,
        none,
        Unknown,
        NFL,
        NBA,
        MLB,
        NHL,
        WNBA,
        MLS,
        NCAAF,
        Baseball,
        Basketball,
        WomensBasketball,
        Soccer,
        KBO,
        BGD,
        Golf,
        Tennis,
        Motor,
        StockCar,
        OpenWheel,
        Fantasy
    }
}
