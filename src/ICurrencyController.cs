/// <summary>
/// Checks whether a price can be paid, then charges it through Buy.
/// </summary>
public interface ICurrencyController {
    bool CanBuy(int price);

    void Buy(int price);
}
