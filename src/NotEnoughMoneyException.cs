using System;

public class NotEnoughMoneyException : Exception {
    public BuyAbleItem.CurrencyType currency;
    // The price before any buff is applied.
    public int price;

    public NotEnoughMoneyException() : base("Not enough money") {
    }
}
