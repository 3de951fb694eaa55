namespace PelnoDex.PDV.Model.DTOs.Csv
{
    /// <summary>
    /// Rows of one model as CSV text, as the older repositories return them.
    /// </summary>
    public class CsvResultDTO
    {
        public CsvResultDTO()
        {
        }

        public CsvResultDTO(string name, string csv)
        {
            Name = name;
            Csv = csv;
        }

        public string Name { get; set; }

        public string Csv { get; set; }

        public string Delimiter { get; set; }

        public string NewLine { get; set; }
    }
}
