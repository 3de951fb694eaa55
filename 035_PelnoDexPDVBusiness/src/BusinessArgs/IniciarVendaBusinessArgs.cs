/*
 * Carries what starting a sale needs: serial number, model and series strings, the movement date,
 * an MD5 string for an authenticated-list file, the operator and consumer client ids, optional
 * point of sale, sales channel and Scanntech register ids, and any attendance or pre-sale and
 * salesperson.
 */
using PelnoDex.PDV.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using System;

namespace PelnoDex.PDV.Business.BusinessArgs
{
    public class IniciarVendaBusinessArgs
    {
        public string NumSerie { get; set; }
        public string Modelo { get; set; }
        public string Serie { get; set; }
        public DateTime DataMovimento { get; set; }
        public string Md5ArquivoListaAutenticados { get; set; }

        public double OperadorId { get; set; }
        public double ClienteConsumidorId { get; set; }
        /// <summary>
        /// Nullable, so these ids can stay unset, unlike OperadorId and ClienteConsumidorId, which
        /// default to 0.
        /// </summary>
        public double? PontoVendaId { get; set; }
        public double? CanalVendaId { get; set; }

        public int? ScanntechCaixaId { get; set; }

        public AtendimentoTempVW AtendimentoOuPreVenda { get; set; }

        public VendedorVO Vendedor { get; set; } = null;
    }
}
