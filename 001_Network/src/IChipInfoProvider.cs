/// <summary>
/// Contract mapping chip types to costs and supplying chip size data.
/// </summary>
public interface IChipInfoProvider {
    long[] ChipCategories();
    ChipType GetChipTypeByCost(long _Cost);
    long GetChipCostByType(ChipType _Type);
    float ChipWidth();
    int GetMaxChipNominalTextLength();
}
