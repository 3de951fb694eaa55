/*
 * Imports cash register data sent by a PDV into the management system's database by overriding
 * three base importer methods: supplies (suprimentos), register openings and register closings.
 * Each method first lets the base class unpack the zipped payload into PdvEntity objects, turns
 * any error it reports into an exception, then does all writes inside one entity manager
 * transaction that is committed at the end or rolled back and rethrown. Every exception ends in
 * the outer catch and comes back as a WsResult from ResultComErro rather than being thrown to the
 * caller. Supplies and closings look up an opening that already exists, so the opening has to be
 * imported before them.
 */
using Dapper;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Manager;
using Veltatec.Domain.Contracts;
using PelnoDex.Business.Operacoes.Financeiro.Registradora;
using PelnoDex.Business.Operacoes.Financeiro.Tesouraria;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Business.Operacoes.Ralbeto;
using PelnoDex.Business.Preferencias.Empresa.Financeiro;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.PostoCombustivel;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Tesouraria;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Operacao.PostoCombustivel;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Operacao.Abastecimento;
using PelnoDex.PDV.Domain.Entities.Operacao.ECF;
using PelnoDex.PDV.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.PDV.Web.Config;
using PelnoDex.PDV.Web.Controllers;
using PelnoDex.PDV.Web.Importer;
using PelnoDex.PDV.Web.IntegratorBusiness;
using PelnoDex.PDV.Web.Results;
using PelnoDex.PDV.Web.Utils;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO.Compression;
using System.Linq;
using System.Linq.Expressions;
using System.Web;

namespace PelnoDex.PDV.Web.Importer
{
    public partial class PelnoDexImporter : Importer
    {
        #region Suprimento

        /// <summary>
        /// Posts each supply as a cash movement on its register's opening and, when a treasury is
        /// given, as a matching outflow from that treasury; on success the result carries the
        /// compressed list of PDV supply ids that count as imported.
        /// </summary>
        public override WsResult ImportarSuprimentos( int empresaId, byte[] zippedEntitySerializableObjectCollection )
        {
            // The base call does the unzipping and deserializing; a problem there is reported in
            // Erro, not thrown.
            WsResult suprimentosResult = base.ImportarSuprimentos( empresaId, zippedEntitySerializableObjectCollection );

            try
            {
                // An error from the base result is rethrown so it ends in the outer catch, where
                // ResultComErro builds the reply.
                if (!string.IsNullOrEmpty( suprimentosResult.Erro )) {
                    throw new Exception( suprimentosResult.Erro );
                }

                // Cast throws InvalidCastException if the decoded list holds anything but
                // EcfLancamentoNaoFiscalVO, and that also ends in the outer catch.
                var suprimentosEcf = ( (IList<PdvEntity>) suprimentosResult.Result ).Cast<EcfLancamentoNaoFiscalVO>().ToArray();

                // An empty batch is rejected instead of being returned as an empty success.
                if ( suprimentosEcf.Length == 0 ) {
                    throw new Exception( INFORMACAO_INVALIDA_EXPORTACAO );
                }

                using ( var eman = EntityManagerHelper.CreateEntityManager( typeof( PelnoDexEntity ), null ) )
                {
                    try
                    {
                        eman.BeginTransaction();

                        // Company and cost center are loaded once and shared by every supply in
                        // the batch; without the transfer cost center nothing is written.
                        var empresa = PelnoDexIntegratorBusiness.NewEmpresaLoaded( empresaId );
                        var ccContabil = PreferenciaEmpresaFinanceiroBusiness.GetCentroCustoTransferenciaTesourariaRegistradora( eman, empresa );
                        if (ccContabil == null) {
                            throw new InvalidOperationException("Centro de Custo de Transferência inválido no Sistema Gestor.");
                        }

                        // Holds the PDV ids to send back, including those skipped as already
                        // imported, so the PDV treats both alike.
                        var suprimentosIds = new List<double>( suprimentosEcf.Length );

                        foreach (var suprimentoEcf in suprimentosEcf)
                        {
                            // A zero or negative value aborts the whole batch, since the throw
                            // reaches the rollback below and undoes supplies already posted in
                            // this call.
                            if (suprimentoEcf.ValorCredito <= decimal.Zero) {
                                throw new InvalidOperationException(string.Format("Valor '{0}' do suprimento inválido.", FormaterUtils.FormatCurrency( suprimentoEcf.ValorCredito, 2 )) );
                            }

                            var registradora = PelnoDexIntegratorBusiness.NewRegistradoraLoaded( suprimentoEcf.Registradora );
                            FinanceiroTesourariaVO tesouraria = null;

                            // The management-side opening id is passed only when the PDV sent one;
                            // the supply's date is passed as well for the lookup.
                            var registradoraAberturaId = suprimentoEcf.Abertura?.RegistradoraAberturaGestorId;
                            var registradoraAbertura = GetRegistradoraAbertura( eman, registradora, suprimentoEcf.DataHora.Date, registradoraAberturaId );
                            // This origin key marks the movement as coming from this PDV record;
                            // the check below and the save after the insert both rely on it.
                            var registradoraMovimentacaoIdOrigemPdv = FormatRegistradoraMovimentacaoIdOrigemPdv( suprimentoEcf );

                            // If a movement with the same origin key already exists on this
                            // opening, the supply was imported before, so it is only counted and
                            // nothing is posted twice when the PDV resends.
                            if ( ChecarSeRegistradoraMovimentacaEspecieExiste( eman, registradoraAbertura.Id.Value, registradoraMovimentacaoIdOrigemPdv ) ) {
                                suprimentosIds.Add( suprimentoEcf.Id.Value );
                                continue;
                            }

                            var valor = suprimentoEcf.ValorCredito;
                            // For register 3 and a value of 150 the text starts with "Suprimento
                            // Registradora (3) - " followed by 150 as FormatCurrency writes it
                            // with two decimals; {0:0} drops any decimals of the id.
                            var descricao = string.Format( "Suprimento Registradora ({0:0}) - {1}", registradora.Id, FormaterUtils.FormatCurrency( valor, 2 ) );
                            // With a treasury the description names both ends, and the treasury
                            // loaded here is also used for the outflow below.
                            if ( suprimentoEcf.Tesouraria != null ) {
                                tesouraria = PelnoDexIntegratorBusiness.NewTesourariaLoaded( suprimentoEcf.Tesouraria.Id );
                                descricao = string.Format( "Suprimento Tesouraria ({0:0}) para Registradora ({1:0}) - {2}", tesouraria.Id, registradora.Id, FormaterUtils.FormatCurrency( valor, 2 ) );
                            }

                            var operador = PelnoDexIntegratorBusiness.NewUsuarioLoaded( suprimentoEcf.Operador );
                            // One operation per supply groups the register movement and the
                            // treasury movement made for it.
                            var operacao = OperacaoBusiness.GerarOperacao( empresa, operador );
                            operacao.Descricao = descricao;
                            eman.Save( operacao );

                            // Observation and document number (COO plus the fiscal counter) are
                            // shared by both movements so they can be matched later.
                            var obs = string.Concat( descricao, " - ", suprimentoEcf.Observacoes );
                            var documento = string.Format( "COO{0:0}", suprimentoEcf.NumCOO );

                            // The movement adds the full value to the register opening at the
                            // supply's own date and time, under the transfer cost center.
                            var registradoraMovimentacao = RegistradoraBusiness.InserirMovimentacaoEspecie(eman, empresa, operador, operacao, null, registradoraAbertura, valor, decimal.Zero, ccContabil, obs, documento, true, suprimentoEcf.DataHora);
                            registradoraMovimentacao.Tesouraria = tesouraria;
                            registradoraMovimentacao.IdOrigemPdv = registradoraMovimentacaoIdOrigemPdv;
                            // Treasury and origin key are set after InserirMovimentacaoEspecie
                            // returned the movement, so it is saved again naming those two
                            // properties.
                            eman.Save( registradoraMovimentacao, () => registradoraMovimentacao.Tesouraria, () => registradoraMovimentacao.IdOrigemPdv );
                            
                            if ( tesouraria != null ) {
                                // The treasury gets the same value with its sign flipped: a supply
                                // of 150 writes +150 on the register and -150 on the treasury, in
                                // the same operation.
                                var tesourariaMovimentacao = TesourariaBusiness.InserirMovimentacaoEspecie(eman, empresa, operador, operacao, null, tesouraria, valor * decimal.MinusOne, ccContabil, obs, documento, true, suprimentoEcf.DataHora);
                                tesourariaMovimentacao.RegistradoraAbertura = registradoraAbertura;
                                // Linking the treasury movement to the register opening ties the
                                // outflow to the opening that received the cash.
                                eman.Save( tesourariaMovimentacao, () => tesourariaMovimentacao.RegistradoraAbertura );
                            }

                            // Reached only after every write for this supply succeeded.
                            suprimentosIds.Add( suprimentoEcf.Id.Value );
                        }

                        eman.CommitTransaction();

                        // Result is replaced with the compressed id list only after the commit, so
                        // a failed commit never returns ids.
                        suprimentosResult.Result = Compress( suprimentosIds );
                        // Every supply either adds its id or throws, so this count equals the
                        // number of ids returned.
                        suprimentosResult.Count = suprimentosEcf.Length;
                    }
                    catch
                    {
                        // One bad supply undoes every supply of the batch written by this call,
                        // leaving the batch to be resent as a whole.
                        eman.RollbackTransaction();
                        throw;
                    }
                }
            }
            catch( Exception ex )
            {
                // The label names the operation in the error result built by ResultComErro.
                return ResultComErro( "ImportarSuprimentos", ex );
            }

            return suprimentosResult;
        }

        #endregion

        #region Abertura
        /// <summary>
        /// Creates the management-side opening of a register from the PDV's opening, with a
        /// zero-value marker movement and the first meter reading of each nozzle; if the register
        /// already has an open opening with the same data, that one is returned instead.
        /// </summary>
        public override WsResult ImportarAberturaRegistradora(int empresaId, byte[] zippedEntitySerializableObjectCollection)
        {
            // Same decoding path as the supply import: the base class unzips and reports problems
            // in Erro.
            WsResult result = base.ImportarAberturaRegistradora( empresaId, zippedEntitySerializableObjectCollection );

            try
            {
                if (!string.IsNullOrEmpty( result.Erro ))
                {
                    throw new InvalidOperationException( result.Erro );
                }

                var pdvEntitys = ( IList<PdvEntity> ) result.Result;

                // Starting with an empty object keeps the variable non-null when no opening
                // arrives; the register and operator checks below then reject it.
                var registradoraAberturaPdv = new FinanceiroRegistradoraAberturaVO();
                // Readings go into a HashSet, so one reading object added twice is stored once.
                var abastecimentosLeituraInicialPdv = new HashSet<AbastecimentoEncerranteLeituraInicialVO>();
                foreach( PdvEntity pdvEntity in pdvEntitys )
                {
                    // If the payload holds more than one opening, the last one read is kept.
                    if ( pdvEntity is FinanceiroRegistradoraAberturaVO registradoraAberturaTmp ) // abertura da registradora
                    {
                        registradoraAberturaPdv = registradoraAberturaTmp;
                    }
                    else if ( pdvEntity is AbastecimentoEncerranteLeituraInicialVO abastecimentoLeituraInicialTmp ) // leituras dos encerrantes dos bicos
                    {
                        abastecimentosLeituraInicialPdv.Add( abastecimentoLeituraInicialTmp );
                    }
                }

                // Both ids are checked before the transaction opens, so a malformed opening fails
                // without touching the database.
                var registradoraId = registradoraAberturaPdv?.Registradora?.Id;
                if (!registradoraId.HasValue) {
                    throw new InvalidOperationException( "Abertura com registradora inválida." );
                }
                var operadorId = registradoraAberturaPdv?.Operador?.Id;
                if (!operadorId.HasValue) {
                    throw new InvalidOperationException( "Abertura com operador inválido." );
                }

                using ( IEntityManager eman = EntityManagerHelper.CreateEntityManager( typeof( PelnoDexEntity ), null ) )
                {
                    try
                    {
                        eman.BeginTransaction();

                        var registradora = GetRegistradora( eman, empresaId, registradoraId.Value );
                        // Only an opening of this register that is not yet closed is looked for;
                        // null means a new one has to be created.
                        var registradoraAbertura = PelnoDexIntegratorBusiness.GetRegistradoraAberturaNaoEncerradaPorRegistradora( eman, registradora, null );
                        if ( registradoraAbertura == null ) {
                            var empresa = PelnoDexIntegratorBusiness.NewEmpresaLoaded( empresaId );
                            var usuarioOperador = PelnoDexIntegratorBusiness.NewUsuarioLoaded( operadorId );
                            // The opening/closing cost center is checked before anything is saved
                            // for a new opening.
                            var ccContabil = PreferenciaEmpresaFinanceiroBusiness.GetCentroCustoRegistradora( eman, empresa );
                            if ( ccContabil == null )
                            {
                                throw new InvalidOperationException( "Centro de Custo de Abertura/Encerramento de registradora inválido no Sistema Gestor." );
                            }

                            // For register 3 opened at 08:30 the text ends with the date in
                            // dd/MM/yyyy form and 08:30.
                            var descricao = string.Format( "Abertura Registradora ({0:0}) - {1:dd/MM/yyyy HH:mm}", registradora.Id, registradoraAberturaPdv.DataHoraAbertura );

                            // The PDV's single date-time is split into DataAbertura and
                            // HoraAbertura; IsPdv marks where the opening came from.
                            registradoraAbertura = new PelnoDex.Domain.Entities.Operacao.Financeiro.Registradora.RegistradoraAberturaVO
                            {
                                Registradora = registradora,
                                SaldoInicial = registradoraAberturaPdv.SaldoInicial,
                                UsuarioAbertura = usuarioOperador,
                                DataAbertura = registradoraAberturaPdv.DataHoraAbertura.Date,
                                HoraAbertura = registradoraAberturaPdv.DataHoraAbertura.TimeOfDay,
                                IsPdv = true,
                                IsEncerrada = false,
                                IpAbertura = registradoraAberturaPdv.IpAbertura,
                                NomePcAbertura = registradoraAberturaPdv.NomePcAbertura
                            };
                            // The opening is saved first because the movement and the nozzle
                            // readings below reference it.
                            eman.Save( registradoraAbertura );

                            var operacao = OperacaoBusiness.GerarOperacao(empresa, usuarioOperador);
                            operacao.Descricao = descricao;
                            eman.Save( operacao );

                            // A zero-value movement under the opening cost center records the
                            // opening in the register's movement history.
                            var registradoraMovimentacao = RegistradoraBusiness.InserirMovimentacaoEspecie(eman, empresa, usuarioOperador, operacao, null, registradoraAbertura, decimal.Zero, decimal.Zero, ccContabil, descricao, null, true, registradoraAberturaPdv.DataHoraAbertura);
                            eman.Save( registradoraMovimentacao );

                            foreach( AbastecimentoEncerranteLeituraInicialVO abastecimentoLeituraInicialPdv in abastecimentosLeituraInicialPdv ) {
                                // Each nozzle is looked up by its id and its nozzle number within
                                // the company before its starting meter reading is stored against
                                // this opening.
                                var bico = GetBombaBico( eman, empresaId, abastecimentoLeituraInicialPdv.Bico.Id, abastecimentoLeituraInicialPdv.Bico?.Bico );
                                var abastecimentoLeituraInicial = new PostoCombustivelEncerranteLeituraInicialBicoVO {
                                    Bico = bico,
                                    RegistradoraAbertura = registradoraAbertura,
                                    Encerrante = abastecimentoLeituraInicialPdv.Encerrante
                                };
                                eman.Save( abastecimentoLeituraInicial );
                            }

                            // The RALBETO is only queued inside the same transaction, so a rollback
                            // also discards it.
                            var isEnviarRalbetoAberturaRegistradora = PreferenciaEmpresaFinanceiroBusiness.IsEnviarRalbetoAberturaRegistradora(eman, empresa);
                            if (isEnviarRalbetoAberturaRegistradora) {
                                PelnoDexIntegratorBusiness.InserirRalbetoAutomaticoAberturaRegistradora(eman, empresa, usuarioOperador, registradoraAbertura);
                            }
                        }
                        else
                        {
                            // The resend is accepted as the same opening only when date, time,
                            // initial balance, operator, register and IP all match the stored open
                            // opening; any difference means another opening is still open on this
                            // register, and the import fails with a message built from that
                            // opening.
                            var dataHoraAbertura = FormaterUtils.FormatDate( registradoraAberturaPdv.DataHoraAbertura );
                            var horaAbertura = FormaterUtils.FormatTime( registradoraAberturaPdv.DataHoraAbertura, "HH:mm:ss" );
                            var usuarioOperadorPdv = PelnoDexIntegratorBusiness.NewUsuarioLoaded( operadorId );
                            if (
                                !(
                                    FormaterUtils.FormatDate( registradoraAbertura.DataAbertura ) == dataHoraAbertura &&
                                    FormaterUtils.FormatTime( registradoraAbertura.HoraAbertura ) == horaAbertura &&
                                    registradoraAbertura.SaldoInicial == registradoraAberturaPdv.SaldoInicial &&
                                    registradoraAbertura.UsuarioAbertura.Id == usuarioOperadorPdv.Id &&
                                    registradoraAbertura.Registradora.Id == registradoraAberturaPdv.Registradora.Id &&
                                    registradoraAbertura.IpAbertura == registradoraAberturaPdv.IpAbertura
                                )
                            ) {
                                throw new InvalidOperationException( GetExcecaoRegistradoraComAberturaNaoEncerrada( registradoraAbertura ) );
                            }
                        }

                        // Result is the management-side opening id, either the new one or the
                        // matching existing one; if the commit then fails, the catch replaces the
                        // whole reply with an error.
                        result.Result = registradoraAbertura.Id;
                        result.Count = 1;

                        eman.CommitTransaction();
                    }
                    catch
                    {
                        // Rolling back also drops the new opening, its movement, its nozzle
                        // readings and any queued RALBETO.
                        eman.RollbackTransaction();
                        throw;
                    }
                }
            }
            catch ( Exception ex )
            {
                // Label used by ResultComErro for this operation.
                return ResultComErro( "ImportarAberturaRegistradora", ex );
            }

            return result;
        }
        #endregion

        #region Encerramento
        /// <summary>
        /// Closes a register opening from the PDV's data: writes the conference values when
        /// present, a zero-value closing movement, the closing stamp on the opening and the final
        /// meter reading of each nozzle, then sends a RALBETO after the commit when the company
        /// asks for it.
        /// </summary>
        public override WsResult ImportarEncerramentoRegistradora(int empresaId, byte[] zippedEntitySerializableObjectCollection)
        {
            var result = base.ImportarEncerramentoRegistradora( empresaId, zippedEntitySerializableObjectCollection );
            try
            {
                if (!string.IsNullOrEmpty(result.Erro)) {
                    throw new InvalidOperationException(result.Erro);
                }

                var pdvEntitys = (IList<PdvEntity>)result.Result;

                // Empty defaults keep the variables non-null; for the closing record, IsLoaded
                // decides below whether conference values are written.
                var registradoraAberturaPdv = new FinanceiroRegistradoraAberturaVO();
                var registradoraEncerramentoPdv = new FinanceiroRegistradoraEncerramentoVO();
                var abastecimentosBicoMovimentacoesPdv = new HashSet<AbastecimentoBicoMovimentacaoVW>();

                foreach (PdvEntity pdvEntity in pdvEntitys)
                {
                    if (pdvEntity is FinanceiroRegistradoraAberturaVO registradoraAberturaTmp) // abertura da registradora
                    {
                        registradoraAberturaPdv = registradoraAberturaTmp;
                    }
                    else if (pdvEntity is FinanceiroRegistradoraEncerramentoVO registradoraEncerramentoTmp) // encerramento geral da registradora
                    {
                        registradoraEncerramentoPdv = registradoraEncerramentoTmp;
                    }
                    else if (pdvEntity is AbastecimentoBicoMovimentacaoVW abastecimentoBicoMovimentacaoPdvTmp) // vendas nos bicos
                    {
                        abastecimentosBicoMovimentacoesPdv.Add(abastecimentoBicoMovimentacaoPdvTmp);
                    }
                }

                // Declared outside the transaction so the RALBETO step after the commit can still
                // use them; operador stays null unless this call performs the closing.
                EmpresaVO empresa = null;
                UsuarioVO operador = null;
                PelnoDex.Domain.Entities.Operacao.Financeiro.Registradora.RegistradoraAberturaVO registradoraAberturaElretec = null;
                using (var eman = EntityManagerHelper.CreateEntityManager( typeof( PelnoDexEntity ), null ))
                {
                    try
                    {
                        eman.BeginTransaction();

                        empresa = PelnoDexIntegratorBusiness.NewEmpresaLoaded(empresaId);
                        var registradora = PelnoDexIntegratorBusiness.NewRegistradoraLoaded( registradoraAberturaPdv.Registradora );
                        var registradoraAberturaId = registradoraAberturaPdv.RegistradoraAberturaGestorId;
                        // The opening is found from the register, the PDV opening date-time and
                        // initial balance, plus the management-side id when the PDV has one; an
                        // already closed opening can also come back.
                        registradoraAberturaElretec = PelnoDexIntegratorBusiness.GetRegistradoraAberturaEncerramento(eman, registradora, registradoraAberturaPdv.DataHoraAbertura, registradoraAberturaPdv.SaldoInicial, registradoraAberturaId);
                        if (registradoraAberturaElretec == null)
                        {
                            throw new InvalidOperationException(string.Format("A registradora '{0}' ({1}) não possui uma abertura no Sistema Gestor.", registradora.Id, registradora.DefaultText));
                        }

                        // An opening that is already closed is left as it is, and the empty
                        // transaction is committed; operador then stays null, so a resent closing
                        // writes nothing and sends no RALBETO.
                        if (!registradoraAberturaElretec.IsEncerrada)
                        {
                            operador = PelnoDexIntegratorBusiness.NewUsuarioLoaded(registradoraAberturaPdv.Operador);

                            var descricao = string.Format( "Encerramento Geral Registradora ({0:0}) - {1:dd/MM/yyyy HH:mm}", registradora.Id, registradoraAberturaPdv.DataHoraEncerramento );
                            var operacao = OperacaoBusiness.GerarOperacao( empresa, operador );
                            operacao.Descricao = descricao;
                            eman.Save( operacao );

                            // Conference values are saved only when the payload carried a closing
                            // record; the PDV's ValorConferenciaPrazo goes into
                            // ValorConferenciaDuplicata.
                            if ( registradoraEncerramentoPdv.IsLoaded )
                            {
                                var registradoraEncerramento = new RegistradoraEncerramentoVO()
                                {
                                    Abertura = registradoraAberturaElretec,
                                    Operacao = operacao,
                                    ValorConferenciaDinheiro = registradoraEncerramentoPdv.ValorConferenciaDinheiro,
                                    ValorConferenciaCartao = registradoraEncerramentoPdv.ValorConferenciaCartao,
                                    ValorConferenciaDuplicata = registradoraEncerramentoPdv.ValorConferenciaPrazo,
                                    ValorConferenciaCheque = registradoraEncerramentoPdv.ValorConferenciaCheque,
                                    ValorConferenciaVale = registradoraEncerramentoPdv.ValorConferenciaVale,
                                    ValorConferenciaBoleto = registradoraEncerramentoPdv.ValorConferenciaBoleto,
                                    ValorConferenciaCredito = registradoraEncerramentoPdv.ValorConferenciaCredito,
                                    ValorConferenciaPix = registradoraEncerramentoPdv.ValorConferenciaPix
                                };
                                eman.Save( registradoraEncerramento );
                            }

                            // This check runs after the operation and conference are saved, so a
                            // missing cost center throws and the rollback removes them.
                            var ccContabil = PreferenciaEmpresaFinanceiroBusiness.GetCentroCustoRegistradora( eman, empresa );
                            if ( ccContabil == null )
                            {
                                throw new InvalidOperationException( "Centro de Custo de Abertura/Encerramento de registradora inválido no Sistema Gestor." );
                            }

                            DateTime dataHora = Convert.ToDateTime( registradoraAberturaPdv.DataHoraEncerramento );
                            // The closing movement has zero value and is flagged
                            // IsEncerramentoRegistradora in a second save, since the flag is set
                            // on the returned movement.
                            var registradoraMovimentacaoEncerramentoGeral = RegistradoraBusiness.InserirMovimentacaoEspecie(eman, empresa, operador, operacao, null, registradoraAberturaElretec, decimal.Zero, decimal.Zero, ccContabil, descricao, null, true, dataHora, false);
                            registradoraMovimentacaoEncerramentoGeral.IsEncerramentoRegistradora = true;
                            eman.Save( registradoraMovimentacaoEncerramentoGeral, () => registradoraMovimentacaoEncerramentoGeral.IsEncerramentoRegistradora );

                            // The PDV's closing date-time is split into date and time on the
                            // opening, and only the six closing properties are named in the save.
                            registradoraAberturaElretec.DataEncerramento = dataHora.Date;
                            registradoraAberturaElretec.HoraEncerramento = dataHora.TimeOfDay;
                            registradoraAberturaElretec.IsEncerrada = true;
                            registradoraAberturaElretec.UsuarioEncerramento = operador;
                            registradoraAberturaElretec.IpEncerramento = registradoraAberturaPdv.IpAbertura;
                            registradoraAberturaElretec.NomePcEncerramento = registradoraAberturaPdv.NomePcAbertura;
                            eman.Save( registradoraAberturaElretec, () => registradoraAberturaElretec.DataEncerramento, () => registradoraAberturaElretec.HoraEncerramento, () => registradoraAberturaElretec.IsEncerrada, () => registradoraAberturaElretec.UsuarioEncerramento, () => registradoraAberturaElretec.IpEncerramento, () => registradoraAberturaElretec.NomePcEncerramento );

                            // Each nozzle's final meter reading (EncerranteFinal) is stored
                            // against the opening that was just closed.
                            foreach (AbastecimentoBicoMovimentacaoVW abastecimentoBicoMovimentacaoPdv in abastecimentosBicoMovimentacoesPdv)
                            {
                                var bico = GetBombaBico(eman, empresaId, abastecimentoBicoMovimentacaoPdv.Bico.Id, abastecimentoBicoMovimentacaoPdv.Bico?.Bico);

                                var encerranteLeituraFinal = new PostoCombustivelEncerranteLeituraFinalBicoVO
                                {
                                    Bico = bico,
                                    RegistradoraAbertura = registradoraAberturaElretec,
                                    Encerrante = abastecimentoBicoMovimentacaoPdv.EncerranteFinal
                                };
                                eman.Save(encerranteLeituraFinal);
                            }
                        }

                        eman.CommitTransaction();
                    }
                    catch
                    {
                        // Any failure undoes the whole closing, including the stamp on the
                        // opening, so the opening stays open for a resend.
                        eman.RollbackTransaction();
                        throw;
                    }
                }

                // The RALBETO is sent after the commit and in its own try block. A messaging failure
                // is only logged and never undoes or fails the closing that was already saved.
                try
                {
                    // Checking operador keeps the RALBETO to closings made by this call, not to
                    // resends of an already closed opening.
                    var isEnviarRalbetoEncerramentoRegistradora = PreferenciaEmpresaFinanceiroBusiness.IsEnviarRalbetoEncerramentoRegistradora(empresa, true);
                    if (isEnviarRalbetoEncerramentoRegistradora && operador != null)
                    {
                        RalbetoBusiness.InserirRalbetoAutomaticoEncerramentoRegistradora(empresa, operador, registradoraAberturaElretec);
                    }
                }
                catch (Exception ex)
                {
                    // The id logged is that of the opening that was closed, which is non-null here
                    // because the lookup succeeded before the commit.
                    LoggerUtils.LogError(GetLogger(), string.Format("Falha ao enviar RALBETO de encerramento da registradora '{0}'.", registradoraAberturaElretec.Id), ex);
                }

                // Unlike the opening import, the result here is the PDV-side opening id taken from
                // the payload.
                result.Result = registradoraAberturaPdv.Id;
            }
            catch (Exception ex)
            {
                // Errors before or during the transaction end here; a RALBETO failure has already
                // been caught above and does not.
                return ResultComErro("ImportarEncerramentoRegistradora", ex);
            }

            return result;
        }
        #endregion
    }
}
