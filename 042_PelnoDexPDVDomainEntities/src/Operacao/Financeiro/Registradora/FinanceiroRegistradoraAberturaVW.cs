/*
 * Reads one register-opening row from a view that holds ten payment-method amounts in three sets:
 * calculated by the system, counted at closing, and the differences. Three computed totals sum
 * each set. The three Get methods turn the amounts into dictionaries that skip zero entries and
 * are keyed by shared description constants. An all-zero set gives an empty dictionary. The
 * difference dictionary is built from counted minus calculated, not from the view's difference
 * columns. Nothing is cached, so every call reads the current property values.
 */
using Veltatec.Data.Framework.Attributes;
using System.Collections.Generic;

namespace PelnoDex.PDV.Domain.Entities.Operacao.Financeiro.Registradora
{
    [Table(Name = "VwOpr_FinanceiroRegistraAbert", Description = "View de Abertura de Registradoras")]
    public class FinanceiroRegistradoraAberturaVW : Contracts.PdvEntity
    {
        /// <summary>
        /// The view's opening code is the only key part and also feeds DefaultText.
        /// </summary>
        [CompositeKeyPart]
        [Column(Name = "cRegistradoraAbertura")]
        public double Id { get; set; }

        #region Colunas com valores calculados

        /// <summary>
        /// System-calculated amount per payment method. These feed ValorCalculadoTotal,
        /// GetValoresCalculados and the second operand of each difference in
        /// GetValoresComDiferenca.
        /// </summary>
        [Column(Name = "ValorCalculadoDinheiro")]
        public decimal ValorCalculadoDinheiro { get; set; }

        [Column(Name = "ValorCalculadoCartao")]
        public decimal ValorCalculadoCartao { get; set; }

        [Column(Name = "ValorCalculadoPrazo")]
        public decimal ValorCalculadoPrazo { get; set; }

        [Column(Name = "ValorCalculadoCheque")]
        public decimal ValorCalculadoCheque { get; set; }

        [Column(Name = "ValorCalculadoVale")]
        public decimal ValorCalculadoVale { get; set; }

        [Column(Name = "ValorCalculadoBoleto")]
        public decimal ValorCalculadoBoleto { get; set; }

        [Column(Name = "ValorCalculadoCredito")]
        public decimal ValorCalculadoCredito { get; set; }

        [Column(Name = "ValorCalculadoPix")]
        public decimal ValorCalculadoPix { get; set; }

        [Column(Name = "ValorCalculadoDeposito")]
        public decimal ValorCalculadoDeposito { get; set; }

        [Column(Name = "ValorCalculadoTroca")]
        public decimal ValorCalculadoTroca { get; set; }

        #endregion

        #region Colunas com os valores informados

        /// <summary>
        /// Amounts counted at closing, one per payment method. These feed ValorConferenciaTotal,
        /// GetValoresInformados and the first operand of each difference.
        /// </summary>
        [Column(Name = "ValorConferenciaDinheiro")]
        public decimal ValorConferenciaDinheiro { get; set; }

        [Column(Name = "ValorConferenciaCartao")]
        public decimal ValorConferenciaCartao { get; set; }

        [Column(Name = "ValorConferenciaPrazo")]
        public decimal ValorConferenciaPrazo { get; set; }

        [Column(Name = "ValorConferenciaCheque")]
        public decimal ValorConferenciaCheque { get; set; }

        [Column(Name = "ValorConferenciaVale")]
        public decimal ValorConferenciaVale { get; set; }

        [Column(Name = "ValorConferenciaBoleto")]
        public decimal ValorConferenciaBoleto { get; set; }

        [Column(Name = "ValorConferenciaCredito")]
        public decimal ValorConferenciaCredito { get; set; }

        [Column(Name = "ValorConferenciaPix")]
        public decimal ValorConferenciaPix { get; set; }

        [Column(Name = "ValorConferenciaDeposito")]
        public decimal ValorConferenciaDeposito { get; set; }

        [Column(Name = "ValorConferenciaTroca")]
        public decimal ValorConferenciaTroca { get; set; }

        #endregion

        #region Colunas com os valores de diferença

        /// <summary>
        /// Difference columns as the view supplies them. In this class they are read only by
        /// ValorDiferencaTotal.
        /// </summary>
        [Column(Name = "ValorDiferencaDinheiro")]
        public decimal ValorDiferencaDinheiro { get; set; }

        [Column(Name = "ValorDiferencaCartao")]
        public decimal ValorDiferencaCartao { get; set; }

        [Column(Name = "ValorDiferencaPrazo")]
        public decimal ValorDiferencaPrazo { get; set; }

        [Column(Name = "ValorDiferencaCheque")]
        public decimal ValorDiferencaCheque { get; set; }

        [Column(Name = "ValorDiferencaVale")]
        public decimal ValorDiferencaVale { get; set; }

        [Column(Name = "ValorDiferencaBoleto")]
        public decimal ValorDiferencaBoleto { get; set; }

        [Column(Name = "ValorDiferencaCredito")]
        public decimal ValorDiferencaCredito { get; set; }

        [Column(Name = "ValorDiferencaPix")]
        public decimal ValorDiferencaPix { get; set; }

        [Column(Name = "ValorDiferencaDeposito")]
        public decimal ValorDiferencaDeposito { get; set; }

        [Column(Name = "ValorDiferencaTroca")]
        public decimal ValorDiferencaTroca { get; set; }

        #endregion

        #region Constantes de descrição para o dicionario a ser utilizado no relatório do encerramento

        /// <summary>
        /// Dictionary keys shared by all three Get methods, so a payment method carries the same
        /// key in the calculated, counted and difference dictionaries. The Prazo amounts appear
        /// under the key "Crediario". The ten values are distinct, so Dictionary.Add never meets a
        /// duplicate key.
        /// </summary>
        private const string DINHEIRO = "Dinheiro";
        private const string CARTAO = "Cartao";
        private const string CHEQUE = "Cheque";
        private const string PRAZO = "Crediario";
        private const string VALE = "Vale";
        private const string BOLETO = "Boleto";
        private const string CREDITO = "Credito";
        private const string PIX = "Pix";
        private const string DEPOSITO = "Deposito Bancario";
        private const string TROCA = "Troca";

        #endregion

        #region Valor Totais

        /// <summary>
        /// Has no Column attribute and is recomputed on every read as the sum of the ten calculated
        /// amounts. GetValoresCalculados uses it as its empty-check.
        /// </summary>
        public decimal ValorCalculadoTotal
        {
            get { return (ValorCalculadoDinheiro + ValorCalculadoCartao + ValorCalculadoCheque + ValorCalculadoPrazo + ValorCalculadoVale + 
                ValorCalculadoBoleto + ValorCalculadoCredito + ValorCalculadoPix + ValorCalculadoDeposito + ValorCalculadoTroca); }
        }

        /// <summary>
        /// Sum of the ten counted amounts, recomputed on each read. GetValoresInformados uses it as
        /// its empty-check.
        /// </summary>
        public decimal ValorConferenciaTotal
        {
            get { return (ValorConferenciaDinheiro + ValorConferenciaCartao + ValorConferenciaCheque + ValorConferenciaPrazo + ValorConferenciaVale + 
                ValorConferenciaBoleto + ValorConferenciaCredito + ValorConferenciaPix + ValorConferenciaDeposito + ValorConferenciaTroca); }
        }

        /// <summary>
        /// Sums the view's stored difference columns instead of subtracting ValorCalculadoTotal
        /// from ValorConferenciaTotal.
        /// </summary>
        public decimal ValorDiferencaTotal
        {
            get { return (ValorDiferencaDinheiro + ValorDiferencaCartao + ValorDiferencaCheque + ValorDiferencaPrazo + ValorDiferencaVale +
                ValorDiferencaBoleto + ValorDiferencaCredito + ValorDiferencaPix + ValorDiferencaDeposito + ValorDiferencaTroca); }
        }

        #endregion

        /// <summary>
        /// Retorna a descrição padrão
        /// </summary>
        public override string DefaultText
        {
            // Uses the default formatting of the double key, so an Id of 12 gives "12".
            get { return $"{Id}"; }
        }

        /// <summary>
        /// Método para converter os valores calculados em dicionario
        /// </summary>
        public Dictionary<string, decimal> GetValoresCalculados()
        {
            //Validação para caso valor seja zero, nao precisa nem montar dicionario
            if (ValorCalculadoTotal == 0)
            {
                // The check is on the sum, not on each amount. With Dinheiro 10 and Troca -10 the
                // total is 0, so this returns empty even though two amounts are non-zero.
                return new Dictionary<string, decimal>();
            }

            var dict = new Dictionary<string, decimal>();

            // Each helper call adds its entry only when the amount is non-zero. With Dinheiro 100,
            // Cartao 50 and all others 0, the result holds just "Dinheiro"=100 and "Cartao"=50.
            DictHelper(DINHEIRO, ValorCalculadoDinheiro, dict);
            DictHelper(CARTAO, ValorCalculadoCartao, dict);
            DictHelper(CHEQUE, ValorCalculadoCheque, dict);
            DictHelper(PRAZO, ValorCalculadoPrazo, dict);
            DictHelper(VALE, ValorCalculadoVale, dict);
            DictHelper(BOLETO, ValorCalculadoBoleto, dict);
            DictHelper(CREDITO, ValorCalculadoCredito, dict);
            DictHelper(PIX, ValorCalculadoPix, dict);
            DictHelper(DEPOSITO, ValorCalculadoDeposito, dict);
            DictHelper(TROCA, ValorCalculadoTroca, dict);

            return dict;
        }

        /// <summary>
        /// Método para converter os valores informados em dicionario
        /// </summary>
        public Dictionary<string, decimal> GetValoresInformados()
        {
            //Validação para caso valor seja zero, nao precisa nem montar dicionario
            if (ValorConferenciaTotal == 0)
            {
                // Same sum-based short-circuit as the calculated set: offsetting non-zero counted
                // amounts that total 0 also give an empty dictionary.
                return new Dictionary<string, decimal>();
            }

            var dict = new Dictionary<string, decimal>();

            // Zero counted amounts are left out, so a method that was never counted has no key at
            // all rather than a 0 entry.
            DictHelper2(DINHEIRO, ValorConferenciaDinheiro, dict);
            DictHelper2(CARTAO, ValorConferenciaCartao, dict);
            DictHelper2(CHEQUE, ValorConferenciaCheque, dict);
            DictHelper2(PRAZO, ValorConferenciaPrazo, dict);
            DictHelper2(VALE, ValorConferenciaVale, dict);
            DictHelper2(BOLETO, ValorConferenciaBoleto, dict);
            DictHelper2(CREDITO, ValorConferenciaCredito, dict);
            DictHelper2(PIX, ValorConferenciaPix, dict);
            DictHelper2(DEPOSITO, ValorConferenciaDeposito, dict);
            DictHelper2(TROCA, ValorConferenciaTroca, dict);

            return dict;
        }

        /// <summary>
        /// Método para converter os valores diferenca em dicionario
        /// </summary>
        public Dictionary<string, decimal> GetValoresComDiferenca()
        {
            //Validação para caso valor seja zero, nao precisa nem montar dicionario
            if (ValorConferenciaDinheiro == ValorCalculadoDinheiro && ValorConferenciaCartao == ValorCalculadoCartao &&
                ValorConferenciaCheque == ValorCalculadoCheque && ValorConferenciaPrazo == ValorCalculadoPrazo &&
                ValorConferenciaVale == ValorCalculadoVale && ValorConferenciaBoleto == ValorCalculadoBoleto &&
                ValorConferenciaCredito == ValorCalculadoCredito && ValorConferenciaPix == ValorCalculadoPix &&
                ValorConferenciaDeposito == ValorCalculadoDeposito && ValorConferenciaTroca == ValorCalculadoTroca)
            {
                // The gate compares each method's counted and calculated amounts. The entries below do not read the
                // ValorDiferenca columns at all.
                return new Dictionary<string, decimal>();
            }

            // Reached when at least one method's counted amount differs from its calculated one.
            // Only the methods that differ get an entry.
            var dict = new Dictionary<string, decimal>();

            // Counted amount comes first, so a negative value means less was counted than
            // calculated. Conferencia 95 against Calculado 100 stores "Dinheiro"=-5.
            DictHelper3(DINHEIRO, ValorConferenciaDinheiro, ValorCalculadoDinheiro, dict);
            DictHelper3(CARTAO, ValorConferenciaCartao, ValorCalculadoCartao, dict);
            DictHelper3(CHEQUE, ValorConferenciaCheque, ValorCalculadoCheque, dict);
            DictHelper3(PRAZO, ValorConferenciaPrazo, ValorCalculadoPrazo, dict);
            DictHelper3(VALE, ValorConferenciaVale, ValorCalculadoVale, dict);
            DictHelper3(BOLETO, ValorConferenciaBoleto, ValorCalculadoBoleto, dict);
            DictHelper3(CREDITO, ValorConferenciaCredito, ValorCalculadoCredito, dict);
            DictHelper3(PIX, ValorConferenciaPix, ValorCalculadoPix, dict);
            DictHelper3(DEPOSITO, ValorConferenciaDeposito, ValorCalculadoDeposito, dict);
            DictHelper3(TROCA, ValorConferenciaTroca, ValorCalculadoTroca, dict);

            return dict;
        }

        /// <summary>
        /// Adds the pair only for a non-zero value, which keeps zero-amount methods out of the
        /// report dictionaries. Dictionary.Add would throw on a repeated key, but each caller
        /// passes distinct constants.
        /// </summary>
        private static void DictHelper(string key, decimal value, Dictionary<string, decimal> dict)
        {
            if (value != 0)
            {
                dict.Add(key, value);
            }
        }

        /// <summary>
        /// Applies the same non-zero rule as DictHelper and is the helper GetValoresInformados
        /// calls.
        /// </summary>
        private static void DictHelper2(string key, decimal value, Dictionary<string, decimal> dict)
        {
            if (value != 0)
            {
                dict.Add(key, value);
            }
        }

        /// <summary>
        /// Stores counted minus calculated, with the subtraction done once for the test and again
        /// for the stored value. Equal amounts add nothing, and 120 counted against 100 calculated
        /// stores +20.
        /// </summary>
        private static void DictHelper3(string key, decimal valorConferencia, decimal valorCalculado, Dictionary<string, decimal> dict)
        {
            if (valorConferencia - valorCalculado != 0)
            {
                decimal valor = valorConferencia - valorCalculado;
                dict.Add(key, valor);
            }
        }
    }
}
