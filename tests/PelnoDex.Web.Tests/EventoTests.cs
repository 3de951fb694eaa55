/*
 * Issues event tickets the way the page does, then checks the batch's cap and the ticket barcodes.
 * The constructor seeds a ticket type, an event and its first batch, capped at two tickets.
 * LancarIngressos re-reads the batch's counts on every call and refuses a request that would pass
 * the cap. Otherwise it saves each ticket with its validation row in one transaction. The single
 * test depends on the order of its calls: one ticket, a refused request for two, a second ticket,
 * then a refusal with none left.
 */
using System;
using System.Linq;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Operacao.Evento;
using Veltatec.Business.Operacoes.Evento;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using Xunit;
using static PelnoDex.Web.Tests.ContaBancariaTests;

namespace PelnoDex.Web.Tests
{
    /// <summary>
    /// Event tickets as FrmEventoOperacao issues them: each ticket of a batch saved with its
    /// validation row and back-office barcode, within the batch's maximum; past it, refused.
    /// </summary>
    [Collection("Financeiro")]
    public class EventoTests
    {
        private readonly FinanceiroFixture fixture;

        public EventoTests(FinanceiroFixture fixture)
        {
            this.fixture = fixture;
            // INSERT IGNORE leaves rows already present untouched, so building the class for every
            // test seeds only once. The batch's cap of 2 and its limit date five days ahead are
            // what the test's messages depend on.
            fixture.Executar(
                "INSERT IGNORE INTO TbCad_EventoIngressoTipo (cEventoIngressoTipo, Descricao) VALUES (1, 'INTEIRA')",
                "INSERT IGNORE INTO TbOpr_Evento (cEvento, Descricao, DataInicio, HoraInicio) VALUES (1, 'FESTA DA UVA', DATE_ADD(CURDATE(), INTERVAL 10 DAY), '20:00')",
                "INSERT IGNORE INTO TbOpr_EventoLote (cEventoLote, cEvento, Descricao, cEventoIngressoTipo, QuantidadeMaxima, DataLimite, Valor) " +
                "VALUES (1, 1, 'PRIMEIRO LOTE', 1, 2, DATE_ADD(CURDATE(), INTERVAL 5 DAY), 50)");
        }

        /// <summary>The page's confirmation of tickets: the batch's checks, then each ticket with its barcode.</summary>
        private static void LancarIngressos(int quantidade)
        {
            var eventoLote = new EventoLoteVW();
            // QuantidadeLancada comes from the view, so each call sees the tickets committed by
            // earlier calls.
            eventoLote = EntityUtils.GetEntityByCriteria(eventoLote, ExpressionList.New(() => eventoLote.Id, () => eventoLote.DataLimite, () => eventoLote.QuantidadeMaxima, () => eventoLote.QuantidadeLancada), DetachedCriteria.New(() => eventoLote.Id == 1));
            if (DateTime.Now.Date > eventoLote.DataLimite)
                throw new Exception(string.Format("Data limite [{0:dd/MM/yyyy}] do lote atingida.", eventoLote.DataLimite));
            // The request is refused before anything is written. With 1 issued, asking for 2 gives
            // 1 + 2 > 2 and qtd 1. With 2 issued, asking for 1 gives qtd 0 and the no-tickets
            // message.
            if (eventoLote.QuantidadeLancada + quantidade > eventoLote.QuantidadeMaxima)
            {
                int? qtd = eventoLote.QuantidadeMaxima - eventoLote.QuantidadeLancada;
                if (qtd > 0)
                    throw new Exception(string.Format("Existem apenas mais {0} ingressos disponíveis para este lote.", qtd));
                throw new Exception("Não existem mais ingressos disponíveis para este lote.");
            }

            using (var manager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                manager.BeginTransaction();
                for (int i = 0; i < quantidade; i++)
                {
                    var eventoIngresso = new EventoIngressoVO { Evento = ComId(new EventoVO(), 1), Lote = eventoLote, Usuario = ComId(new UsuarioVO(), 1), DataHora = DateTime.Now };
                    // The ticket is saved before its validation row so that its Id has a value for
                    // the barcode below.
                    manager.Save(eventoIngresso);
                    // The validation's generation time is the ticket's own DataHora, the same
                    // instant the barcode is built from. IsPdv is false because the ticket is not
                    // issued at a point of sale.
                    manager.Save(new EventoIngressoValidacaoVO
                    {
                        EventoIngresso = eventoIngresso,
                        DataHoraGeracao = eventoIngresso.DataHora,
                        IsPdv = false,
                        CodigoBarras = EventoBusiness.GerarCodigoBarrasIngresso(eventoIngresso.Id.Value, eventoIngresso.DataHora)
                    });
                }
                manager.CommitTransaction();
            }
        }

        [Fact]
        public void IngressosDoLoteTemCodigoDeBarrasProprioEPassandoDoMaximoSaoRecusados()
        {
            LancarIngressos(1);
            var erro = Assert.Throws<Exception>(() => LancarIngressos(2));
            Assert.Equal("Existem apenas mais 1 ingressos disponíveis para este lote.", erro.Message);
            // This second ticket brings the batch to its cap of 2.
            LancarIngressos(1);

            var codigos = fixture.Consultar("SELECT I.cEventoIngresso, V.CodigoBarras FROM TbOpr_EventoIngresso I " +
                "INNER JOIN TbOpr_EventoIngressoValidacao V ON V.cEventoIngresso = I.cEventoIngresso ORDER BY I.cEventoIngresso");
            Assert.Equal(2, codigos.Length);
            // The ticket's id, zero-padded, then its issue time: 22 digits, never a point of sale's 21
            Assert.All(codigos, c => Assert.Matches(@"^\d+\|\d{22}$", c));
            // The barcode starts with the id padded to ten digits: id 7 gives 0000000007, followed
            // by 12 more digits.
            Assert.All(codigos, c => Assert.StartsWith(c.Split('|')[0].PadLeft(10, '0'), c.Split('|')[1]));

            erro = Assert.Throws<Exception>(() => LancarIngressos(1));
            Assert.Equal("Não existem mais ingressos disponíveis para este lote.", erro.Message);
        }
    }
}
