/// <summary>
/// Receives OnBuy with a flag saying whether it was bought.
/// </summary>
public interface IBuyAble {
    void OnBuy(bool bought);
}
