namespace PelnoDex.PDV.Model.Results
{
    /// <summary>
    /// Rows of one model as CSV text: the first line holds the column names. Name is the model's
    /// class name, which the PDV maps to its local table.
    /// </summary>
    public class CsvResult
    {
        public CsvResult()
        {
        }

        public CsvResult(string name, string csv, int count)
        {
            Name = name;
            Csv = csv;
            Count = count;
        }

        public string Name { get; set; }

        public string Csv { get; set; }

        public int Count { get; set; }

        public string Delimiter { get; set; }

        public string NewLine { get; set; }
    }
}
