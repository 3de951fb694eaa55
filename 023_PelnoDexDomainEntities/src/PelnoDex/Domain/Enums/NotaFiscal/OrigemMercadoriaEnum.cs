/*
 * Goods origins, where each number equals the code that starts its Description, running from 0 to
 * 8 without gaps; an unset field reads as Nacional.
 */
using System.ComponentModel;

namespace PelnoDex.Domain.Enums.NotaFiscal
{
    public enum OrigemMercadoriaEnum
    {
        [Description("0 - Nacional")]
        Nacional = 0,
        [Description("1 - Estrangeira de Importação Direta")]
        EstrangeiraImportacaoDireta = 1,
        [Description("2 - Estrangeira Adquirida no Brasil")]
        EstrangeiraAdquiridaBrasil = 2,
        /// <summary>
        /// Members 3, 5 and 8 split national goods by the import-content thresholds in their
        /// descriptions (above 40, up to 40, above 70), so those thresholds are not in numeric
        /// order.
        /// </summary>
        [Description("3 - Nacional Conteúdo de Importação Superior à 40")]
        NacionalConteudoImportacaoSuperior40 = 3,
        [Description("4 - Nacional Processos Básicos")]
        NacionalProcessosBasicos = 4,
        [Description("5 - Nacional Conteúdo de Importação Inferior ou Igual à 40")]
        NacionalConteudoImportacaoInferiorIgual40 = 5,
        [Description("6 - Estrangeira de Importação Direta sem Similar")]
        EstrangeiraImportacaoDiretaSemSimilar = 6,
        [Description("7 - Estrangeira Adquirida no Brasil sem Similar")]
        EstrangeiraAdquiridaBrasilSemSimilar = 7,
        [Description("8 - Nacional Conteúdo Importação Superior à 70")]
        NacionalConteudoImportacaoSuperior70 = 8
    }
}
