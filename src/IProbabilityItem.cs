/*
 * An entry that can be picked at random by weight: EdUtils.GetWeightedRandomIndex/Item sum the
 * PercentageChance of every entry and pick one in proportion to its share of that sum.
 */
public interface IProbabilityItem
{
    float PercentageChance { get; }
}
