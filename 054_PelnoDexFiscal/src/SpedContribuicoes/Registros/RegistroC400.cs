/*
 * Models the C400 record, whose fixed-size fields describe one fiscal printer and whose nested
 * list holds the C405 records that belong to it.
 */
namespace PelnoDex.Fiscal.SpedContribuicoes.Registros
{
    using Fiscal.Enums;
    using Fiscal.Attributes;

    /// <summary>
    /// The fiscal printer (ECF) whose Z reductions follow as C405 records.
    /// </summary>
    [Registro("EQUIPAMENTO ECF (CÓDIGOS 02 e 2D)")]
    public class RegistroC400 : Registro
    {
        public RegistroC400()
        {
            REG = "C400";
            // The list is created here and its setter is private, so callers add C405 records to
            // this list rather than replace it.
            RegistroC405 = new RegistroList<RegistroC405>();
        }

        [CampoSped(Tamanho = 2, Descricao = "Código do modelo do documento fiscal")]
        public string COD_MOD { get; set; }

        [CampoSped(Tamanho = 20, Descricao = "Modelo do equipamento")]
        public string ECF_MOD { get; set; }

        [CampoSped(Tamanho = 21, Descricao = "Número de série de fabricação do ECF")]
        public string ECF_FAB { get; set; }

        /// <summary>
        /// ECF_CX is an int declared as a numeric field with a size of three.
        /// </summary>
        [CampoSped(Tamanho = 3, Tipo = TipoCampo.Numerico, Descricao = "Número do caixa atribuído ao ECF")]
        public int ECF_CX { get; set; }

        [CampoSped]
        public RegistroList<RegistroC405> RegistroC405 { get; private set; }
    }
}
