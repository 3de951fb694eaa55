/*
 * Opens block F with a single movement indicator, which starts as IndicadorMovimento.SemDados
 * until a caller assigns another value.
 */
using PelnoDex.Fiscal.Attributes;
using PelnoDex.Fiscal.Enums;

namespace PelnoDex.Fiscal.SpedContribuicoes.Registros
{
    [Registro("ABERTURA DO BLOCO F")]
    public class RegistroF001 : Registro
    {
        public RegistroF001() : base() => REG = "F001";

        [CampoSped(Tamanho = 1, Descricao = "Indicador de movimento")]
        public IndicadorMovimento IND_MOV { get; set; } = IndicadorMovimento.SemDados;
    }
}
