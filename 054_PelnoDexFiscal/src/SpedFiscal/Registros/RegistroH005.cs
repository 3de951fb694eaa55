using PelnoDex.Fiscal.Attributes;
using System;

namespace PelnoDex.Fiscal.SpedFiscal.Registros
{
    /// <summary>
    /// REGISTRO H005 : Totais do Inventário
    /// </summary>
    [Registro("Totais do Inventário")]
    public class RegistroH005 : Registro
    {
        // Construtor
        public RegistroH005()
        {
            // MOT_INV is an int written as exactly 2 digits, so a value of 1 is emitted as "01".
            // Its Descricao is empty. VL_INV is the inventory total and would normally match the
            // sum of the child H010 VL_ITEM values.
            REG = "H005";
            RegistroH010 = new RegistroList<RegistroH010>();
        }

        /// <summary>
        /// Data do inventário
        /// </summary>
        [CampoSped(Tamanho = 8, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Obrigatorio = true, Decimais = 0, Descricao = "Data do inventário")]
        public DateTime DT_INV { get; set; }

        /// <summary>
        /// Valor total do estoque
        /// </summary>
        [CampoSped(Tipo = TipoCampo.Numerico, Obrigatorio = true, Decimais = 2, Descricao = "Valor total do estoque")]
        public decimal VL_INV { get; set; }

        /// <summary>
        /// Descrição do Motivo do Inventário.
        /// </summary>
        [CampoSped(Tamanho = 2, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Obrigatorio = true, Decimais = 0, Descricao = "")]
        public int MOT_INV { get; set; }

        /// <summary>
        /// Lista de Inventário
        /// 1 : Inventário
        /// </summary>
        [CampoSped]
        public RegistroList<RegistroH010> RegistroH010 { get; set; }
    }
}
