/*
 * Turns a started own-issue invoice on this page into a generated one by reading the form fields
 * and writing them through one entity-manager transaction. ConfirmarNotaFiscal checks the hidden
 * key and calls ValidarNotaFiscal, which hands back the recipient and the CFOP. It then replaces
 * NotaFiscalPropria with a fresh entity that carries only the key and calls LoadNotaFiscal, which
 * takes no arguments, so that order must be kept. Recipient, issuer and carrier snapshots, the
 * walk-in consumer rules and the CFOP-versus-UF checks are applied next. CalcularTotais runs, a
 * fixed list of columns is saved, and the transaction commits; any throw leads to a rollback and
 * is rethrown.
 */
using System;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Util;
using Veltatec.Domain.Contracts;
using Veltatec.Serialization;
using ExtNet=Ext.Net;
using PelnoDex.Business.Operacoes.NotaFiscal;
using PelnoDex.Business.Preferencias.Empresa.Cadastro;
using PelnoDex.Domain.Contracts;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Pessoa.Views;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Transportadora;
using PelnoDex.Domain.Entities.Cadastro.Transportadora.Views;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria;
using PelnoDex.Domain.Enums;
using PelnoDex.Domain.Enums.NotaFiscal;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Utils;
using ElretecEnums = PelnoDex.Domain.Enums;
using Veltatec.Data;
using PelnoDex.Business.Preferencias.Empresa.EFD;
using PelnoDex.Business.Operacoes;


namespace PelnoDex.Web.Operacoes.NotaFiscal.Propria
{
    public partial class FrmNotaFiscalPropriaOperacao : WPGenerica
    {
        /// <summary>
        /// Concluir a nota fiscal para ser transmitida ao fisco
        /// </summary>
        private void ConfirmarNotaFiscal()
        {
            // Confirms the draft invoice: validates it, stamps issuer, recipient and carrier data,
            // recalculates totals and saves it in one transaction. Any exception rolls back every
            // write made here and is rethrown to the caller.
            if (StringUtils.IsEmpty(FormaterUtils.FormatString(this.hiddenNotaPrimaryKey.StatelessValue)))
            {
                // The hidden field carries the invoice key between postbacks. A blank value means
                // no draft exists, so the method stops before a transaction is opened, and nothing
                // needs to be rolled back.
                throw new Exception("Nota fiscal não iniciada.");
            }

            // A blank emission time is filled with the current HH:mm before the read below, so the
            // combined emission timestamp always has a time part.
            if (StringUtils.IsEmpty(txtHoraEmissao.Text))
            {
                // The field keeps only hours and minutes. At 09:05:40 it is filled with "09:05",
                // so the emission time read from it later has no seconds from the clock.
                txtHoraEmissao.SetTextValue(FormaterUtils.Format(DateTime.Now, "{0:HH:mm}"), false);
            }

            // The same entity manager is passed to the recipient query, the consumer lookup and
            // every save below. It is disposed when the using block ends, after either the commit
            // or the rethrow.
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                // Everything after the entity manager is created sits in this try block, so the
                // validation exceptions thrown below also go through the rollback in the catch.
                try
                {
                    // The transaction starts before any validation. The partial save in the
                    // walk-in consumer branch therefore runs inside it, and so does the final
                    // save.
                    em.BeginTransaction();

                    /**************************************************************
                     * Fazendo as validações                                      *
                     **************************************************************/

                    EmpresaVW empresa = new EmpresaVW();
                    // The empty EmpresaVW exists only so the lambdas can name its paths. The value
                    // returned by FillEntity replaces it, loaded with the listed columns of the
                    // company from GetEmpresaVWLogada. Address, neighbourhood and municipality may
                    // still be null here; they are checked before the issuer fields are copied.
                    empresa = EntityUtils.FillEntity(PageUtils.GetEmpresaVWLogada(this.Page), ExpressionList.New(
                        () => empresa.Id,
                        () => empresa.PessoaJuridica.Pessoa.NomeRazao,
                        () => empresa.PessoaJuridica.Pessoa.ApelidoFantasia,
                        () => empresa.PessoaJuridica.Pessoa.RgIe,
                        () => empresa.PessoaJuridica.Pessoa.CpfCnpj,
                        () => empresa.Endereco.Descricao,
                        () => empresa.Endereco.Municipio.Id,
                        () => empresa.Endereco.Municipio.Nome,
                        () => empresa.Endereco.Municipio.Sigla,
                        () => empresa.Endereco.Municipio.UF.Sigla,
                        () => empresa.Endereco.Cep,
                        () => empresa.Endereco.Numero,
                        () => empresa.Endereco.Complemento,
                        () => empresa.Endereco.Bairro.Nome,
                        () => empresa.Fone.Fone,
                        () => empresa.Endereco.Municipio.Pais.Nome));

                    PessoaVO destinatario;
                    NotaFiscalModeloVO modelo;
                    string frmAcaoCRUD;
                    EfdCfopVO cfop;

                    // Validation runs before the entity is rebuilt and reloaded. The recipient it
                    // returns drives the recipient query below. The CFOP it returns is assigned to
                    // the invoice and later refilled with its IsForaUF flag. A failure here throws
                    // straight into the rollback.
                    ValidarNotaFiscal(out destinatario, out modelo, out frmAcaoCRUD, out cfop);

                    /********************************************************
                     * Inicializando a nota fiscal                          *
                     ********************************************************/

                    NotaFiscalPropria = new NotaFiscalPropriaVO();
                    // A new entity is created from the hidden key and reloaded, so fields from
                    // earlier postbacks do not leak into the save.
                    NotaFiscalPropria.SetPrimaryKey(FormaterUtils.FormatString(hiddenNotaPrimaryKey.StatelessValue));

                    // Estado, Modelo and Empresa are read further down but are not assigned in
                    // this method beforehand, so the values they hold come from this call. The key
                    // must be set on NotaFiscalPropria before this line.
                    LoadNotaFiscal();

                    // Cancelled (inutilizada) numbers can never be confirmed. An invoice without
                    // items is rejected as well.
                    if (NotaFiscalPropria.Estado == NotaFiscalPropriaEstado.Inutilizada)
                    {
                        throw new Exception("Não é possível concluir uma nota fiscal inutilizada.");
                    }

                    // The item count comes from the business layer, not from the form. A count of
                    // zero stops the confirmation even if the page still shows rows.
                    if (NotaFiscalPropriaBusiness.GetProdutosCount(NotaFiscalPropria) == 0)
                    {
                        throw new Exception("Não é possível concluir uma nota fiscal sem produtos.");
                    }

                    /***********************************************
                     * Atribuindo os objetos relacionados          *
                     ***********************************************/

                    EfdRegimeFiscalVO regimeFiscal = new EfdRegimeFiscalVO();
                    // The regime is read from the lookup field with only its Id and Descricao. As
                    // with the other lookups, the local instance only anchors the lambdas and is
                    // replaced by the returned entity.
                    regimeFiscal = txtRegimeFiscal.GetEntity<EfdRegimeFiscalVO>(ExpressionList.New(
                        () => regimeFiscal.Id,
                        () => regimeFiscal.Descricao));
                    NotaFiscalPropria.RegimeFiscal = regimeFiscal;

                    // This is the CFOP object returned by ValidarNotaFiscal. The same reference
                    // gets IsForaUF filled later, which is the only extra column loaded into it.
                    NotaFiscalPropria.Cfop = cfop;
                    // The observation text is copied as typed. An empty box stores an empty
                    // string, and the value is written by the final save.
                    NotaFiscalPropria.Observacao = txtObservacao.Text;

                    /***********************************************
                     * Setando dados da nota fiscal de modelo 55 e 65 *
                     ***********************************************/

                    if (CollectionUtils.In(NotaFiscalPropria.Modelo.Id, "55", "65") &&
                        CollectionUtils.In(NotaFiscalPropria.Estado, NotaFiscalPropriaEstado.Rejeitada, NotaFiscalPropriaEstado.Gerada, NotaFiscalPropriaEstado.Incompleta))
                    {
                        // Emission, posting and exit dates are written only for models 55 and 65
                        // in state Rejeitada, Gerada or Incompleta. In any other state, such as
                        // Contingencia, the loaded dates stay on the entity and the final save
                        // writes them back unchanged.
                        DateTime dtEmissaoTemp   = ConvertibleUtils.ToDateTime(txtDataEmissao.GetDateTime());   // apenas a data
                        // Only the hour, minute and second of this value are used. Its date part
                        // is ignored when the two values are combined below.
                        DateTime hrEmissaoTemp   = ConvertibleUtils.ToDateTime(txtHoraEmissao.GetTime());       // apenas a hora
                        // The date comes from one field and the time from another. For example,
                        // 2024-03-05 combined with 14:30 gives 2024-03-05 14:30:00.
                        DateTime emissaoCompleta = new DateTime(
                            dtEmissaoTemp.Year, dtEmissaoTemp.Month, dtEmissaoTemp.Day,
                            hrEmissaoTemp.Hour, hrEmissaoTemp.Minute, hrEmissaoTemp.Second);

                        // DataEmissao gets the combined value, so the emission date and time saved
                        // together come from the two separate form fields.
                        NotaFiscalPropria.DataEmissao    = emissaoCompleta;
                        // The posting date is taken as a whole date from its own field, with no
                        // time merged into it.
                        NotaFiscalPropria.DataLancamento = ConvertibleUtils.ToDateTime(txtDataLancamento.GetDateTime());
                        // An empty exit time falls back to the current time of day. An empty exit
                        // date then falls back to now as well.
                        NotaFiscalPropria.HoraSaida      = txtHoraSaida.GetTimeSpan() ?? DateTime.Now.TimeOfDay;
                        // HoraSaida is assigned first because it is an input here. When the exit
                        // date is empty, the fallback DateTime.Now carries both the current date
                        // and the current time, read a moment after HoraSaida.
                        NotaFiscalPropria.DataSaida      = DateTimeUtils.CreateDateTime(txtDataSaida.GetDateTime(), NotaFiscalPropria.HoraSaida) ?? DateTime.Now;
                        // This check comes after the fill at the top of the method, so the field
                        // is no longer blank at this point.
                        if (StringUtils.IsEmpty(this.txtHoraEmissao.Text))
                        {
                            this.txtHoraEmissao.SetTextValue(NotaFiscalPropria.DataEmissao, false);
                        }
                    }

                    /***********************************************
                     * Setando o destinatário                      *
                     ***********************************************/

                    PessoaVW destinatarioVW = new PessoaVW();
                    // The recipient is queried through the transaction's entity manager by the Id
                    // returned from validation. Only the listed columns are loaded, and that
                    // includes the address paths checked for model 55 below.
                    destinatarioVW = EntityUtils.GetEntityByCriteria(em, destinatarioVW, ExpressionList.New(
                        () => destinatarioVW.Id,
                        () => destinatarioVW.TipoPessoa,
                        () => destinatarioVW.CpfCnpj,
                        () => destinatarioVW.NomeRazao,
                        () => destinatarioVW.ApelidoFantasia,
                        () => destinatarioVW.RgIe,
                        () => destinatarioVW.IeProdutor,
                        () => destinatarioVW.Email,
                        () => destinatarioVW.Endereco.Descricao,
                        () => destinatarioVW.Endereco.Municipio.Id,
                        () => destinatarioVW.Endereco.Municipio.Nome,
                        () => destinatarioVW.Endereco.Municipio.Sigla,
                        () => destinatarioVW.Endereco.Municipio.UF.Sigla,
                        () => destinatarioVW.Endereco.Distrito,
                        () => destinatarioVW.Endereco.Cep,
                        () => destinatarioVW.Endereco.Numero,
                        () => destinatarioVW.Endereco.Complemento,
                        () => destinatarioVW.Endereco.Bairro.Nome,
                        () => destinatarioVW.Fone.Fone,
                        () => destinatarioVW.Endereco.Municipio.Pais.Nome),
                        DetachedCriteria.New(() => destinatarioVW.Id == destinatario.Id));

                    // Recipient address, neighbourhood and municipality are required only for
                    // model 55. A model 65 consumer invoice may lack them.
                    if (NotaFiscalPropria.Modelo.Id == "55")
                    {
                        // Endereco is checked first because the next two checks read Bairro and
                        // Municipio through it.
                        if (destinatarioVW.Endereco == null)
                        {
                            throw new Exception("O destinatário não possui endereço padrão.");
                        }

                        // Without a neighbourhood, the recipient's Bairro.Nome could not be read
                        // when the recipient snapshot is built.
                        if (destinatarioVW.Endereco.Bairro == null)
                        {
                            throw new Exception("O destinatário não possui bairro no endereço padrão.");
                        }

                        // Without a municipality, the municipality Id, name and Sigla cannot be
                        // read. That Sigla is used later in the CFOP-versus-UF comparison.
                        if (destinatarioVW.Endereco.Municipio == null)
                        {
                            throw new Exception("O destinatário não possui município no endereço padrão.");
                        }
                    }

                    // The recipient reference is set for every model before the walk-in consumer
                    // check, and DestinatarioPessoa is one of the columns written by the final
                    // save.
                    NotaFiscalPropria.DestinatarioPessoa = destinatarioVW;

                    /***********************************************
                     * Checando se o destinatário é consumidor geral *
                     ***********************************************/

                    ClienteVW clienteVW = new ClienteVW();
                    // The walk-in consumer must be configured for the company. Without it, the
                    // comparisons below cannot tell a consumer from a named customer.
                    clienteVW = PreferenciaEmpresaClienteBusiness.GetClienteConsumidorGeral(em, NotaFiscalPropria.Empresa, ExpressionList.New(
                        () => clienteVW.Pessoa.Id,
                        () => clienteVW.Pessoa.CpfCnpj), false);

                    // The walk-in consumer is looked up through the same entity manager, loading
                    // only its person Id and CPF/CNPJ. Those two values are all the comparisons
                    // below need.
                    if (clienteVW == null)
                    {
                        throw new Exception("Configure o parâmetro [Cliente Consumidor] nas preferências de Clientes.");
                    }

                    // Model 65 gets its own branch. Every other model, 55 included, takes the
                    // first branch, where the walk-in consumer is refused.
                    if (NotaFiscalPropria.Modelo.Id != "65")
                    {
                        // The recipient and the walk-in consumer are told apart by person Id, not
                        // by document number.
                        if (destinatarioVW.Id != clienteVW.Pessoa.Id)
                        {
                            // PreencherDestinatario receives the loaded recipient view and is
                            // given the job of filling the recipient snapshot fields on the
                            // invoice.
                            NotaFiscalPropriaBusiness.PreencherDestinatario(NotaFiscalPropria, destinatarioVW);
                        }
                        else
                        {
                            // Model 55 and other non-65 models cannot be issued to the walk-in
                            // consumer. The recipient snapshot is cleared before the exception
                            // below aborts the confirmation.
                            NotaFiscalPropria.DestinatarioCpfCnpj              = null;
                            NotaFiscalPropria.DestinatarioNomeRazao            = null;
                            NotaFiscalPropria.DestinatarioApelidoFantasia      = null;
                            NotaFiscalPropria.DestinatarioRgIe                 = null;
                            NotaFiscalPropria.DestinatarioEmail                = null;
                            NotaFiscalPropria.DestinatarioEndereco             = null;
                            NotaFiscalPropria.DestinatarioNumero               = null;
                            NotaFiscalPropria.DestinatarioComplemento          = null;
                            NotaFiscalPropria.DestinatarioMunicipioId          = null;
                            NotaFiscalPropria.DestinatarioMunicipio            = null;
                            NotaFiscalPropria.DestinatarioUF                   = null;
                            NotaFiscalPropria.DestinatarioCep                  = null;
                            NotaFiscalPropria.DestinatarioBairro               = null;
                            NotaFiscalPropria.DestinatarioTelefone             = null;
                            NotaFiscalPropria.DestinatarioPais                 = null;
                            NotaFiscalPropria.DestinatarioSuframa              = null;

                            // The empty instance only names the sixteen recipient columns in the
                            // lambdas. The values written come from NotaFiscalPropria.
                            NotaFiscalPropriaVO notaFiscalPropriaDestinatario = new NotaFiscalPropriaVO();
                            // This partial save runs inside the transaction, and the exception
                            // thrown right after it sends control to the catch block, which rolls
                            // the transaction back. So the cleared recipient fields are not
                            // persisted by this path. Only the in-memory entity keeps them
                            // cleared.
                            em.Save(NotaFiscalPropria, 
                                () => notaFiscalPropriaDestinatario.DestinatarioCpfCnpj, 
                                () => notaFiscalPropriaDestinatario.DestinatarioNomeRazao,
                                () => notaFiscalPropriaDestinatario.DestinatarioApelidoFantasia, 
                                () => notaFiscalPropriaDestinatario.DestinatarioRgIe, 
                                () => notaFiscalPropriaDestinatario.DestinatarioEmail, 
                                () => notaFiscalPropriaDestinatario.DestinatarioEndereco, 
                                () => notaFiscalPropriaDestinatario.DestinatarioNumero, 
                                () => notaFiscalPropriaDestinatario.DestinatarioComplemento, 
                                () => notaFiscalPropriaDestinatario.DestinatarioMunicipioId,
                                () => notaFiscalPropriaDestinatario.DestinatarioMunicipio, 
                                () => notaFiscalPropriaDestinatario.DestinatarioUF, 
                                () => notaFiscalPropriaDestinatario.DestinatarioCep, 
                                () => notaFiscalPropriaDestinatario.DestinatarioBairro, 
                                () => notaFiscalPropriaDestinatario.DestinatarioTelefone, 
                                () => notaFiscalPropriaDestinatario.DestinatarioPais, 
                                () => notaFiscalPropriaDestinatario.DestinatarioSuframa);

                            // The message carries the model number. For model 55 it reads "modelo
                            // [55]".
                            throw new Exception(string.Format("Não é possível emitir nota fiscal de modelo [{0}] para cliente consumidor.", NotaFiscalPropria.Modelo.Id));
                        }
                    }
                    else
                    {
                        // For model 65 the walk-in consumer is allowed. The snapshot is cleared
                        // only while the stored CPF/CNPJ still equals the consumer's own. If a
                        // buyer document was typed into the invoice, it differs from the
                        // consumer's and is kept.
                        if (destinatarioVW.Id == clienteVW.Pessoa.Id)
                        {
                            // When the consumer's document is "123" and the invoice also holds
                            // "123", all sixteen snapshot fields are cleared. When the invoice
                            // holds "999", nothing here changes and the typed buyer data is saved.
                            if (clienteVW.Pessoa.CpfCnpj == NotaFiscalPropria.DestinatarioCpfCnpj)
                            {
                                NotaFiscalPropria.DestinatarioCpfCnpj              = null;
                                NotaFiscalPropria.DestinatarioNomeRazao            = null;
                                NotaFiscalPropria.DestinatarioApelidoFantasia      = null;
                                NotaFiscalPropria.DestinatarioRgIe                 = null;
                                NotaFiscalPropria.DestinatarioEmail                = null;
                                NotaFiscalPropria.DestinatarioEndereco             = null;
                                NotaFiscalPropria.DestinatarioNumero               = null;
                                NotaFiscalPropria.DestinatarioComplemento          = null;
                                NotaFiscalPropria.DestinatarioMunicipioId          = null;
                                NotaFiscalPropria.DestinatarioMunicipio            = null;
                                NotaFiscalPropria.DestinatarioUF                   = null;
                                NotaFiscalPropria.DestinatarioCep                  = null;
                                NotaFiscalPropria.DestinatarioBairro               = null;
                                NotaFiscalPropria.DestinatarioTelefone             = null;
                                NotaFiscalPropria.DestinatarioPais                 = null;
                                NotaFiscalPropria.DestinatarioSuframa              = null;
                            }
                        }
                        else
                        {
                            // A named customer on a model 65 invoice gets its full snapshot
                            // copied, just as for the other models.
                            NotaFiscalPropriaBusiness.PreencherDestinatario(NotaFiscalPropria, destinatarioVW);
                        }
                    }

                    /***********************************************
                     * Setando os dados do emitente                *
                     ***********************************************/

                    if (empresa.Endereco == null)
                    {
                        // The issuer checks run after all recipient handling. A company without an
                        // address therefore fails only at this point, and the rollback discards
                        // anything done before.
                        throw new Exception("A empresa não possui endereço padrão.");
                    }

                    if (empresa.Endereco.Bairro == null)
                    {
                        // The neighbourhood is needed because EmitenteBairro is read from
                        // Bairro.Nome a few lines below.
                        throw new Exception("A empresa não possui bairro no endereço padrão.");
                    }

                    if (empresa.Endereco.Municipio == null)
                    {
                        // The municipality is needed for the issuer municipality Id, name and
                        // Sigla, and also for the later UF comparison with the recipient.
                        throw new Exception("A empresa não possui município no endereço padrão.");
                    }

                    // The issuer person comes from the company's legal-entity person. The name,
                    // CPF/CNPJ and RG/IE fields below are all read back through this reference.
                    NotaFiscalPropria.EmitentePessoa            = empresa.PessoaJuridica.Pessoa;
                    // Issuer names are cut to 60 characters. A 75-character legal name is stored
                    // as its first 60 characters.
                    NotaFiscalPropria.EmitenteApelidoFantasia   = StringUtils.StrMax(NotaFiscalPropria.EmitentePessoa.ApelidoFantasia, 60);
                    NotaFiscalPropria.EmitenteNomeRazao         = StringUtils.StrMax(NotaFiscalPropria.EmitentePessoa.NomeRazao, 60);
                    // The CPF/CNPJ and RG/IE are copied as stored, with no truncation, unlike the
                    // two name fields.
                    NotaFiscalPropria.EmitenteCpfCnpj           = NotaFiscalPropria.EmitentePessoa.CpfCnpj;
                    NotaFiscalPropria.EmitenteRgIe              = NotaFiscalPropria.EmitentePessoa.RgIe;
                    // Neighbourhood and CEP come from the company's default address, which the
                    // checks above require to be present.
                    NotaFiscalPropria.EmitenteBairro            = empresa.Endereco.Bairro.Nome;
                    NotaFiscalPropria.EmitenteCep               = empresa.Endereco.Cep;
                    // Street and number are stored together as one field. For example, "Rua A"
                    // with "100" becomes "Rua A, 100".
                    NotaFiscalPropria.EmitenteEndereco          = empresa.Endereco.Descricao + ", " + empresa.Endereco.Numero;
                    // The municipality Id, name and Sigla are copied from the same municipality
                    // object. The Sigla is stored as EmitenteUF.
                    NotaFiscalPropria.EmitenteMunicipioId       = empresa.Endereco.Municipio.Id;
                    NotaFiscalPropria.EmitenteMunicipio         = empresa.Endereco.Municipio.Nome;
                    NotaFiscalPropria.EmitenteUF                = empresa.Endereco.Municipio.Sigla;

                    // With no phone on the company, EmitenteTelefone keeps whatever value was
                    // loaded earlier.
                    if (empresa.Fone != null)
                    {
                        // The phone is taken from the company's phone entry only when one is
                        // loaded.
                        NotaFiscalPropria.EmitenteTelefone = empresa.Fone.Fone;
                    }

                    /***********************************************
                     * Validando os dados quanto aos CFOPs         *
                     ***********************************************/

                    if (destinatarioVW.Id != clienteVW.Pessoa.Id)
                    {
                        // Only the IsForaUF flag is loaded into the CFOP returned by validation.
                        // The other columns are left as they were.
                        cfop = EntityUtils.FillEntity(cfop, ExpressionList.New(() => cfop.IsForaUF));

                        // The CFOP checks are skipped for the walk-in consumer. With a company in
                        // SP and an out-of-state CFOP, model 65 is refused, a recipient in SP is
                        // refused, and a recipient in RJ passes.
                        if (cfop.IsForaUF)
                        {
                            if (NotaFiscalPropria.Modelo.Id == "65")
                            {
                                // The model check comes before the UF comparison, so a model 65
                                // invoice with an out-of-state CFOP never reaches the recipient
                                // address.
                                throw new Exception("Não é possível utilizar um CFOP para fora da UF para o modelo de Nota Fiscal 65 (NFCe).");
                            }

                            // This reads the recipient's address without a null check. For model
                            // 55 the address and municipality were required above. For other
                            // non-65 models they were not, so a missing address fails here with a
                            // null reference instead of a message. The comparison uses the
                            // municipality's Sigla, the same value saved as the UF.
                            if (empresa.Endereco.Municipio.Sigla == destinatarioVW.Endereco.Municipio.Sigla)
                            {
                                // Both sides of this comparison are municipality Sigla values.
                                // Equal values mean the CFOP says "out of state" while the two
                                // parties are in the same state.
                                throw new Exception("Não é possível utilizar um CFOP para fora da UF quando o destinatário é da mesma UF.");
                            }
                        }
                        else
                        {
                            // The in-state CFOP is checked against the recipient's state only for
                            // model 65. For other models an in-state CFOP passes here, whatever
                            // the recipient's state.
                            if (NotaFiscalPropria.Modelo.Id == "65")
                            {
                                // Null-conditional access is used here because a model 65
                                // recipient's address is never validated. If both sides are null,
                                // they compare equal and the invoice passes.
                                if (destinatarioVW?.Endereco?.Municipio?.Sigla != empresa?.Endereco?.Municipio?.Sigla)
                                {
                                    // With a company in SP and an in-state CFOP, a model 65
                                    // recipient in RJ is refused, and a recipient in SP passes.
                                    throw new Exception("Não é possível utilizar um CFOP para dentro da UF quando o destinatário é de uma UF diferente.");
                                }
                            }
                        }
                    }

                    /***********************************************
                     * Setando os dados do transportador           *
                     ***********************************************/

                    TransportadoraVW transportadoraVO = new TransportadoraVW();
                    // The carrier comes from the lookup field with its legal-entity person and
                    // municipality Sigla. The code below treats a null result as "no carrier
                    // chosen".
                    transportadoraVO = txtTransportadora.GetEntity<TransportadoraVW>(ExpressionList.New(
                        () => transportadoraVO.PessoaJuridica.Pessoa.Id,
                        () => transportadoraVO.PessoaJuridica.Pessoa.ApelidoFantasia,
                        () => transportadoraVO.PessoaJuridica.Pessoa.NomeRazao,
                        () => transportadoraVO.PessoaJuridica.Pessoa.CpfCnpj,
                        () => transportadoraVO.PessoaJuridica.Pessoa.RgIe,
                        () => transportadoraVO.Endereco.Municipio.Sigla));

                    // Without a carrier, the whole carrier snapshot is cleared. A carrier removed
                    // in the form is therefore not left on the saved invoice.
                    if (transportadoraVO != null)
                    {
                        // The legal-entity person is stored as the carrier reference, and the
                        // names and documents are read back through it so they match that
                        // reference.
                        NotaFiscalPropria.TransportadoraPessoa              = transportadoraVO.PessoaJuridica;
                        NotaFiscalPropria.TransportadoraApelidoFantasia     = NotaFiscalPropria.TransportadoraPessoa.Pessoa.ApelidoFantasia;
                        NotaFiscalPropria.TransportadoraNomeRazao           = NotaFiscalPropria.TransportadoraPessoa.Pessoa.NomeRazao;
                        NotaFiscalPropria.TransportadoraCpfCnpj             = NotaFiscalPropria.TransportadoraPessoa.Pessoa.CpfCnpj;
                        NotaFiscalPropria.TransportadoraRgIe                = NotaFiscalPropria.TransportadoraPessoa.Pessoa.RgIe;
                        // The carrier UF is read from the municipality Sigla loaded by the lookup.
                        NotaFiscalPropria.TransportadoraUF                  = transportadoraVO.Endereco.Municipio.Sigla;
                    }
                    else
                    {
                        NotaFiscalPropria.TransportadoraPessoa              = null;
                        NotaFiscalPropria.TransportadoraApelidoFantasia     = null;
                        NotaFiscalPropria.TransportadoraNomeRazao           = null;
                        NotaFiscalPropria.TransportadoraCpfCnpj             = null;
                        NotaFiscalPropria.TransportadoraRgIe                = null;
                        NotaFiscalPropria.TransportadoraUF                  = null;
                    }

                    // The freight mode and the volume data are copied whether or not a carrier was
                    // chosen. Clearing the carrier leaves these values in place.
                    NotaFiscalPropria.TransportadoraModalidadeFrete     = cmbModalidadeFrete.GetValue<ModalidadeFreteEnum>();
                    NotaFiscalPropria.TransportadoraNumeracao           = txtTransportadoraNumeracao.Text;
                    // The quantity comes from an integer field, while the two weights below come
                    // from decimal fields.
                    NotaFiscalPropria.TransportadoraQuantidade          = txtTransportadoraQuantidade.GetIntegerNullValue();
                    NotaFiscalPropria.TransportadoraEspecie             = txtTransportadoraEspecie.Text;
                    NotaFiscalPropria.TransportadoraMarcaVolumes        = txtTransportadoraMarca.Text;
                    // The gross and net weights are read independently of each other, and nothing
                    // here compares the two.
                    NotaFiscalPropria.TransportadoraPesoBruto           = txtTransportadoraPesoBruto.GetDecimalValue();
                    NotaFiscalPropria.TransportadoraPesoLiquido         = txtTransportadoraPesoLiquido.GetDecimalValue();

                    /***********************************************
                     * Demais campos                               *
                     ***********************************************/

                    NotaFiscalPropria.Pedido                = txtPedido.GetDoubleNullValue();
                    // The referenced key is stored exactly as typed, with no format check in this
                    // method.
                    NotaFiscalPropria.ChaveReferenciada     = txtChaveReferenciada.Text;

                    // Totals are recalculated before the state change and the save, so the saved
                    // tax and value columns match the current items.
                    CalcularTotais(NotaFiscalPropria);

                    // The Contingencia state is kept as it is. Any other state moves to
                    // Gerada.
                    if (NotaFiscalPropria.Estado != NotaFiscalPropriaEstado.Contingencia)
                    {
                        // Rejeitada, Incompleta or Gerada all end as Gerada, and Contingencia
                        // stays Contingencia. An Inutilizada invoice was already refused above.
                        NotaFiscalPropria.Estado = NotaFiscalPropriaEstado.Gerada;
                    }

                    /***********************************************
                     * Pegando preferência sobre estoque           *
                     ***********************************************/

                    if (PreferenciaEmpresaEFDBusiness.IsEscolherNotaFiscalContabilizaEstoque(empresa))
                    {
                        // The checkbox is honoured only when the company preference allows
                        // choosing. Otherwise the flag is forced to false, so a box left checked
                        // from before has no effect.
                        NotaFiscalPropria.IsNaoContabilizaEstoque = this.chkNaoContabilizaEstoque.Checked;
                    }
                    else
                    {
                        // Writing false explicitly makes sure a value loaded with the invoice
                        // cannot carry over when the preference is off.
                        NotaFiscalPropria.IsNaoContabilizaEstoque = false;
                    }

                    // The purpose and the buyer-presence values are read from their combos as
                    // enums, and the final save writes both.
                    NotaFiscalPropria.Finalidade    = (cmbFinalidadeNota.GetValue<FinalidadeNFeEnum>());
                    NotaFiscalPropria.PresencaComprador = cmbPresencaComprador.GetValue<PresencaCompradorEnum>();

                    /***********************************************
                     * Salvando a nota fiscal                      *
                     ***********************************************/

                    NotaFiscalPropriaVO notaFiscalPropria = new NotaFiscalPropriaVO();
                    // Only the listed columns are written. A field set above but absent from this
                    // list is not persisted.
                    em.Save(NotaFiscalPropria,
                        () => notaFiscalPropria.Chave,
                        () => notaFiscalPropria.ChaveReferenciada,
                        () => notaFiscalPropria.Pedido,
                        () => notaFiscalPropria.Cfop,
                        () => notaFiscalPropria.DataEmissao,
                        () => notaFiscalPropria.DataLancamento,
                        () => notaFiscalPropria.DataSaida,
                        () => notaFiscalPropria.HoraSaida,
                        () => notaFiscalPropria.RegimeFiscal,
                        () => notaFiscalPropria.HoraSaida,
                        () => notaFiscalPropria.Observacao,
                        () => notaFiscalPropria.TransportadoraPessoa,
                        () => notaFiscalPropria.TransportadoraApelidoFantasia,
                        () => notaFiscalPropria.TransportadoraNomeRazao,
                        () => notaFiscalPropria.TransportadoraMunicipio,
                        () => notaFiscalPropria.TransportadoraCpfCnpj,
                        () => notaFiscalPropria.TransportadoraRgIe,
                        () => notaFiscalPropria.TransportadoraUF,
                        () => notaFiscalPropria.TransportadoraEspecie,
                        () => notaFiscalPropria.TransportadoraMarcaVolumes,
                        () => notaFiscalPropria.TransportadoraModalidadeFrete,
                        () => notaFiscalPropria.TransportadoraNumeracao,
                        () => notaFiscalPropria.TransportadoraPesoLiquido,
                        () => notaFiscalPropria.TransportadoraPesoBruto,
                        () => notaFiscalPropria.TransportadoraQuantidade,
                        () => notaFiscalPropria.DestinatarioPessoa,
                        () => notaFiscalPropria.DestinatarioCpfCnpj,
                        () => notaFiscalPropria.DestinatarioNomeRazao,
                        () => notaFiscalPropria.DestinatarioApelidoFantasia,
                        () => notaFiscalPropria.DestinatarioRgIe,
                        () => notaFiscalPropria.DestinatarioEmail,
                        () => notaFiscalPropria.DestinatarioEndereco,
                        () => notaFiscalPropria.DestinatarioNumero,
                        () => notaFiscalPropria.DestinatarioComplemento,
                        () => notaFiscalPropria.DestinatarioMunicipioId,
                        () => notaFiscalPropria.DestinatarioMunicipio,
                        () => notaFiscalPropria.DestinatarioUF,
                        () => notaFiscalPropria.DestinatarioCep,
                        () => notaFiscalPropria.DestinatarioBairro,
                        () => notaFiscalPropria.DestinatarioTelefone,
                        () => notaFiscalPropria.DestinatarioPais,
                        () => notaFiscalPropria.DestinatarioSuframa,
                        () => notaFiscalPropria.EmitentePessoa,
                        () => notaFiscalPropria.EmitenteNomeRazao,
                        () => notaFiscalPropria.EmitenteApelidoFantasia,
                        () => notaFiscalPropria.EmitenteRgIe,
                        () => notaFiscalPropria.EmitenteBairro,
                        () => notaFiscalPropria.EmitenteEndereco,
                        () => notaFiscalPropria.EmitenteTelefone,
                        () => notaFiscalPropria.EmitenteUF,
                        () => notaFiscalPropria.EmitenteMunicipio,
                        () => notaFiscalPropria.EmitenteMunicipioId,
                        () => notaFiscalPropria.EmitenteCep,
                        () => notaFiscalPropria.EmitenteCNAE,
                        () => notaFiscalPropria.EmitenteCpfCnpj,
                        () => notaFiscalPropria.EmitenteRegimeFiscal,
                        () => notaFiscalPropria.EmitentePais,
                        () => notaFiscalPropria.EmitenteInscricaoMunicipal,
                        () => notaFiscalPropria.EmitenteInscricaoEstaduaSubstitutoTributario,
                        () => notaFiscalPropria.BaseCalculoIcmsValor,
                        () => notaFiscalPropria.BaseCalculoIcmsStValor,
                        () => notaFiscalPropria.BaseCalculoIpiValor,
                        () => notaFiscalPropria.BaseCalculoPisValor,
                        () => notaFiscalPropria.BaseCalculoCofinsValor,
                        () => notaFiscalPropria.IcmsValor,
                        () => notaFiscalPropria.IcmsStValor,
                        () => notaFiscalPropria.IpiValor,
                        () => notaFiscalPropria.PisValor,
                        () => notaFiscalPropria.CofinsValor,
                        () => notaFiscalPropria.TotalProdutosValor,
                        () => notaFiscalPropria.FreteValor,
                        () => notaFiscalPropria.DescontoValor,
                        () => notaFiscalPropria.SeguroValor,
                        () => notaFiscalPropria.OutrasDespesasValor,
                        () => notaFiscalPropria.FcpValor,
                        () => notaFiscalPropria.FcpStValor,
                        () => notaFiscalPropria.TotalNotaValor,
                        () => notaFiscalPropria.Estado,
                        () => notaFiscalPropria.IsNaoContabilizaEstoque,
                        () => notaFiscalPropria.Finalidade,
                        () => notaFiscalPropria.PresencaComprador);

                    // The commit happens only after every validation has passed and the save has
                    // finished. An exception at any earlier point reaches the rollback.
                    em.CommitTransaction();
                }
                catch
                {
                    // The rollback discards every write made through em in this method. The
                    // in-memory NotaFiscalPropria is not restored and keeps the values set before
                    // the failure.
                    em.RollbackTransaction();

                    // A bare throw rethrows the original exception with its stack trace, so the
                    // caller sees the validation message unchanged, for example the one about an
                    // invoice without products.
                    throw;
                }
            }
        }
    }
}
