using PelnoDex.Fiscal.Attributes;
using PelnoDex.Fiscal.EnumsFiscal;
using System;

namespace PelnoDex.Fiscal.SpedFiscal.Registros
{
    /// <summary>
    /// REGISTRO E116 : Obrigações do ICMS a Recolher/Recolhido - Operações Próprias
    /// </summary>
    [Registro("Obrigações do Icms Recolhido ou a Recolher – Operações Próprias")]
    public class RegistroE116 : Registro
    {
        // Construtor: Já inicializa o REG
        public RegistroE116()
        {
            // COD_OR is fixed at 3 characters and MES_REF at 6 characters in mmaaaa form; for
            // example, March 2024 is written "032024". IND_PROC is nullable because it applies
            // only when NUM_PROC is present. DT_VCTO is a non-nullable DateTime, so if it is left
            // unset it is written as DateTime.MinValue, not as a blank.
            REG = "E116";
        }

        /// <summary>
        /// Código da obrigação a recolher, conforme a Tabela 5.4
        /// </summary>
        [CampoSped(Tamanho = 3, Tipo = TipoCampo.Caractere, PreencherQuantidadeExata = true, Obrigatorio = true, Decimais = 0, Descricao = "Código da obrigação a recolher, conforme a Tabela 5.4")]
        public string COD_OR { get; set; }

        /// <summary>
        /// Valor da obrigação a recolher
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = true, Decimais = 2, Descricao = "Valor da obrigação a recolher")]
        public decimal VL_OR { get; set; }

        /// <summary>
        /// Data de vencimento da obrigação
        /// </summary>
        [CampoSped(Tamanho = 8, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Obrigatorio = true, Decimais = 0, Descricao = "Data de vencimento da obrigação")]
        public DateTime DT_VCTO { get; set; }

        /// <summary>
        /// Código de receita referente à obrigação, próprio da unidade da federação, conforme legislação estadual
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Caractere, Obrigatorio = true, Decimais = 0, Descricao = "Código de receita referente à obrigação, próprio da unidade da federação, conforme legislação estadual")]
        public string COD_REC { get; set; }

        /// <summary>
        /// Número do processo ou auto de infração ao qual a obrigação está vinculada, se houver
        /// </summary>
        [CampoSped(Tamanho = 15, Tipo = TipoCampo.Caractere, PreencherQuantidadeExata = false, Obrigatorio = false, Decimais = 0, Descricao = "Número do processo ou auto de infração ao qual a obrigação está vinculada, se houver")]
        public string NUM_PROC { get; set; }

        /// <summary>
        /// Indicador da origem do processo
        /// </summary>
        [CampoSped(Tamanho = 1, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Obrigatorio = false, Decimais = 0, Descricao = "Indicador da origem do processo")]
        public OrigemProcessoFiscal? IND_PROC { get; set; }

        /// <summary>
        /// Descrição resumida do processo que embasou o lançamento
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Caractere, Obrigatorio = false, Decimais = 0, Descricao = "Descrição resumida do processo que embasou o lançamento")]
        public string PROC { get; set; }

        /// <summary>
        /// Descrição complementar das obrigações a recolher
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Caractere, Obrigatorio = false, Decimais = 0, Descricao = "Descrição complementar das obrigações a recolher")]
        public string TXT_COMPL { get; set; }

        /// <summary>
        /// Informe o mês de referência no formato "mmaaaa".
        /// </summary>
        [CampoSped(Tamanho = 6, Tipo = TipoCampo.Caractere, PreencherQuantidadeExata = true, Obrigatorio = true, Decimais = 0, Descricao = "Informe o mês de referência no formato 'mmaaaa'")]
        public string MES_REF { get; set; }
    }
}
