/*
 * Groups consolidated ECF documents for a date range and model code as a RegistroC490. It owns a
 * RegistroC491 list and a list named RegistroC495 whose element type is
 * EcfDocumentConsolidationCofinsRecord. The constructor sets REG and creates both lists. Their
 * setters are private, so children must be added to these instances.
 */
namespace PelnoDex.Fiscal.SpedContribuicoes.Registros
{
    using System;
    using Fiscal.Enums;
    using Fiscal.Attributes;

    [Registro("CONSOLIDAÇÃO DE DOCUMENTOS EMITIDOS POR ECF (CÓDIGOS 02, 2D, 59 e 60)")]
    public class RegistroC490 : Registro
    {
        public RegistroC490()
        {
            REG = "C490";
            RegistroC491 = new RegistroList<RegistroC491>();
            // The property named RegistroC495 holds EcfDocumentConsolidationCofinsRecord items, so
            // code adding to it must use that type.
            RegistroC495 = new RegistroList<EcfDocumentConsolidationCofinsRecord>();
        }

        /// <summary>
        /// Both dates are DateTime values, so unset ones hold DateTime.MinValue.
        /// </summary>
        [CampoSped(Tamanho = 08, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Descricao = "Data de Emissão Inicial dos Documentos")]
        public DateTime DT_DOC_INI { get; set; }

        [CampoSped(Tamanho = 08, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Descricao = "Data de Emissão Final dos Documentos")]
        public DateTime DT_DOC_FIN { get; set; }

        [CampoSped(Tamanho = 002, Descricao = "Código do modelo do documento fiscal, conforme a Tabela 4.1.1", PreencherQuantidadeExata = true)]
        public string COD_MOD { get; set; }

        [CampoSped()]
        public RegistroList<RegistroC491> RegistroC491 { get; private set; }

        [CampoSped()]
        public RegistroList<EcfDocumentConsolidationCofinsRecord> RegistroC495 { get; private set; }
    }
}
