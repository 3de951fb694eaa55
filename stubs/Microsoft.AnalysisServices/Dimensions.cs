// Stand-in for Analysis Management Objects (AMO): a cube's dimensions, attributes and measure groups, as a
// connected server would describe them (no server can be reached here, so none are ever filled).
using System.Collections.Generic;
using System.Data.OleDb;

namespace Microsoft.AnalysisServices
{
    public class CubeDimension
    {
        public string Name { get; set; }

        public Dimension Dimension { get; set; }

        public List<CubeAttribute> Attributes { get; } = new List<CubeAttribute>();
    }

    public class Dimension
    {
        public string Name { get; set; }

        /// <summary>
        /// Processing runs on the server, which can't be reached here.
        /// </summary>
        public void Process(ProcessType type)
        {
            throw new ConnectionException("Não foi possível conectar ao servidor Analysis Services para processar a dimensão " + Name);
        }
    }

    public class CubeAttribute
    {
        public DimensionAttribute Attribute { get; set; }
    }

    public class DimensionAttribute
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public List<KeyColumn> KeyColumns { get; } = new List<KeyColumn>();
    }

    public class KeyColumn
    {
        public OleDbType DataType { get; set; }
    }

    public class MeasureGroup
    {
        public List<Measure> Measures { get; } = new List<Measure>();

        public List<MeasureGroupDimension> Dimensions { get; } = new List<MeasureGroupDimension>();
    }

    public class Measure
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public string FormatString { get; set; }
    }

    public class MeasureGroupDimension
    {
        public CubeDimension CubeDimension { get; set; }
    }
}
