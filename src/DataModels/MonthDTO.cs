/*
 * Pairs a month number with a display name; neither is validated, so both are kept as given.
 */
namespace Sydalin.DAM.Core.DataModels
{
    public class MonthDTO
    {
        public string Name { get; }
        public int Number { get; }

        public MonthDTO(int number, string name)
        {
            Number = number;
            Name = name;
        }
    }
}
