using System.ComponentModel;

namespace Veltatec.Integrator.Lib.Enums
{
    /// <summary>
    /// The back office that a point of sale, the PDV web server, the NF-e monitor or the pump
    /// monitor works with. Configuration files store the member name.
    /// </summary>
    public enum ApplicationType
    {
        [Description("Não informado")]
        Unknown = 0,

        /// <summary>The ERP of this repository (TbCad_/TbOpr_ schema).</summary>
        [Description("PelnoDex")]
        PelnoDex = 1,

        /// <summary>The second back office, with its own schema (Safe.Domain).</summary>
        [Description("Safe")]
        Safe = 2,

        /// <summary>The point of sale itself.</summary>
        [Description("PDV")]
        Pdv = 3,
    }
}
