using PelnoDex.Fiscal.Attributes;

namespace PelnoDex.Fiscal.SpedFiscal.Registros
{
    /// <summary>
    /// Itens do Documento Fiscal Emitido por ECF (Código 02 e 2D) 
    /// Registro que identifica os itens do documento fiscal emitido por ECF
    /// </summary>
    [Registro("Itens do Documento Fiscal Emitido por ECF (Código 02 e 2D)")]
    public class RegistroC470 : Registro
    {
        /// <summary>
        /// C470 is a leaf record, so the constructor only fixes the record code and creates no
        /// child list.
        /// </summary>
        public RegistroC470()
        {
            // REG must stay "C470" so the line is read as an item of the enclosing C460 ticket.
            REG = "C470";
        }

        /// <summary>
        /// Código do item (campo 02 do Registro 0200)
        /// </summary>
        [CampoSped(Decimais = 0, Descricao = "Código do item", Obrigatorio = true, PreencherQuantidadeExata = false, Tamanho = 60, Tipo = TipoCampo.Caractere)]
        public string COD_ITEM { get; set; }

        /// <summary>
        /// Quantidade do item
        /// </summary>
        [CampoSped(Decimais = 3, Descricao = "Quantidade do item", Obrigatorio = true, Tipo = TipoCampo.Numerico)]
        public decimal QTD { get; set; }

        /// <summary>
        /// Quantidade cancelada, no caso de cancelamento parcial do item
        /// </summary>
        [CampoSped(Decimais = 3, Descricao = "Quantidade cancelada, no caso de cancelamento parcial do item", Obrigatorio = false, Tipo = TipoCampo.Numerico)]
        public decimal? QTD_CANC { get; set; }

        /// <summary>
        /// Unidade do item (campo 07 do Registro 0200)
        /// </summary>
        [CampoSped(Decimais = 0, Descricao = "Unidade do item", Obrigatorio = true, PreencherQuantidadeExata = false, Tamanho = 6, Tipo = TipoCampo.Caractere)]
        public string UNID { get; set; }

        /// <summary>
        /// Valor total do item
        /// </summary>
        [CampoSped(Decimais = 2, Descricao = "Valor total do item", Obrigatorio = true, Tipo = TipoCampo.Numerico)]
        public decimal VL_ITEM { get; set; }

        /// <summary>
        /// Código da situação tributária, conforme a Tabela indicada no item 4.3.1 
        /// </summary>
        [CampoSped(Decimais = 0, Descricao = "Código da situação tributária", Obrigatorio = true, PreencherQuantidadeExata = true, Tamanho = 3, Tipo = TipoCampo.Numerico)]
        public string CST_ICMS { get; set; }

        /// <summary>
        /// Código fiscal de operação e prestação, conforme a Tabela indicada no item 4.2.2. 
        /// Somente as alíquotas que contiverem no registro C425 do mesmo documento 
        /// ou alíquotas vigentes a partir de 01/07/2009 poderão ser informados com a CFOP correspondente
        /// </summary>
        [CampoSped(Decimais = 0, Descricao = "Código fiscal de operação e prestação", Obrigatorio = true, PreencherQuantidadeExata = true, Tamanho = 4, Tipo = TipoCampo.Numerico)]
        public string CFOP { get; set; }

        /// <summary>
        /// Alíquota do ICMS - carga tributária efetiva em percentual.
        /// Somente as alíquotas que contiverem no registro C425 do mesmo documento 
        /// ou alíquotas vigentes a partir de 01/07/2009 poderão ser informados com a CFOP correspondente
        /// </summary>
        [CampoSped(Decimais = 2, Descricao = "Alíquota do ICMS - carga tributária efetiva em percentual", Obrigatorio = false, PreencherQuantidadeExata = false, Tamanho = 6, Tipo = TipoCampo.Numerico)]
        public decimal? ALIQ_ICMS { get; set; }


        /// <summary>
        /// Valor do PIS lançado na DT-01.2 para o ítem.
        /// </summary>
        [CampoSped(Decimais = 2, Descricao = "Valor do PIS", Obrigatorio = false, Tipo = TipoCampo.Numerico)]
        public decimal? VL_PIS { get; set; }

        /// <summary>
        /// Valor da COFINS lançado na DT-01.2 para o ítem.
        /// </summary>
        [CampoSped(Decimais = 2, Descricao = "Valor da COFINS", Obrigatorio = false, Tipo = TipoCampo.Numerico)]
        public decimal? VL_COFINS { get; set; }
    }
}
