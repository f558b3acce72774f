/// <summary>
/// Struct of three public floats: Min, Max and Probability.
/// </summary>
public struct TManufacturer_Values {
    public float Min;
    public float Max;
    public float Probability;
}
