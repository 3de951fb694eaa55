using PelnoDex.Fiscal.Attributes;
using PelnoDex.Fiscal.EnumsFiscal;

namespace PelnoDex.Fiscal.SpedFiscal.Registros
{
    /// <summary>
    /// REGISTRO H010 : Inventário
    /// </summary>
    [Registro("Inventário")]
    public class RegistroH010 : Registro
    {
        // Construtor
        public RegistroH010()
        {
            // VL_ITEM is kept separate from QTD × VL_UNIT, with QTD at 3 decimals and VL_UNIT at
            // 6, and the item value is rounded to 2. For example, 2.500 × 3.333333 = 8.3333325,
            // which rounds to 8.33. COD_ITEM should match a 0200 record and COD_PART a 0150
            // record. VL_ITEM_IR is nullable and is written empty when it is not set.
            REG = "H010";
            RegistroH020 = new RegistroList<RegistroH020>();
        }

        /// <summary>
        /// Código do item.
        /// </summary>
        [CampoSped(Tamanho = 60, Tipo = TipoCampo.Caractere, PreencherQuantidadeExata = false, Obrigatorio = true, Decimais = 0, Descricao = "Código do item (campo 02 do Registro 0200)")]
        public string COD_ITEM { get; set; }

        /// <summary>
        /// Apresentar a descrição da unidade de medida.
        /// </summary>
        [CampoSped(Tamanho = 6, Tipo = TipoCampo.Caractere, PreencherQuantidadeExata = false, Obrigatorio = true, Decimais = 0, Descricao = "Unidade do item")]
        public string UNID { get; set; }

        /// <summary>
        /// Quantidade do item no estoque.
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = true, Decimais = 3, Descricao = "Quantidade do item")]
        public decimal QTD { get; set; }

        /// <summary>
        /// Valor unitário do item
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = true, Decimais = 6, Descricao = "Valor unitário do item")]
        public decimal VL_UNIT { get; set; }

        /// <summary>
        /// Valor total do item no estoque.
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = true, Decimais = 2, Descricao = "Valor do item")]
        public decimal VL_ITEM { get; set; }

        /// <summary>
        /// Indicador de propriedade/posse do item.
        /// </summary>
        [CampoSped(Tamanho = 1, Tipo = TipoCampo.Caractere, PreencherQuantidadeExata = true, Obrigatorio = true, Decimais = 0, Descricao = "Indicador de propriedade/posse do item")]
        public PosseItemFiscal IND_PROP { get; set; }

        // Campos opcionais

        /// <summary>
        /// Código do participante do estabelecimento proprietário.
        /// </summary>
        [CampoSped(Tamanho = 60, Tipo = TipoCampo.Caractere, PreencherQuantidadeExata = false, Obrigatorio = false, Decimais = 0, Descricao = "Código do participante (campo 02 do Registro 0150)")]
        public string COD_PART { get; set; }

        /// <summary>
        /// Descrição complementar do item como letra, número, abreviação.
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Caractere, Obrigatorio = false, Decimais = 0, Descricao = "Descrição complementar")]
        public string TXT_COMPL { get; set; }

        /// <summary>
        /// Código da conta analítica.
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Caractere, Obrigatorio = false, Decimais = 0, Descricao = "Código da conta analítica contábil debitada/creditada")]
        public string COD_CTA { get; set; }

        /// <summary>
        /// Valor unitário do item/produto para efeitos de Imposto de Renda
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = false, Decimais = 2, Descricao = "Valor do item para efeitos do Imposto de Renda")]
        public decimal? VL_ITEM_IR { get; set; }

        /// <summary>
        /// Lista de Registros H020
        /// </summary>
        [CampoSped]
        public RegistroList<RegistroH020> RegistroH020 { get; set; }
    }
}
