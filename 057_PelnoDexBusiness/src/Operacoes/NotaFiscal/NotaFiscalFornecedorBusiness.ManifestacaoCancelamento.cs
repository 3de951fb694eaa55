/*
 * Handles supplier-side electronic invoices. GravarDiscoXML stores an imported invoice's process
 * XML on disk and returns it as a stream. DownloadNFe and ManifestacaoDestinatario each find the
 * company's certificate by serial, read the default address UF and the configured package, build a
 * SEFAZ service, and call a Veltatec helper. CompararChaveAcessoNFe checks an access key against
 * the invoice's own fields. CancelarNotaFiscal and the ConfirmarEstoque pair change the invoice
 * and its dependent rows, then call EstoqueBusiness to recalculate stock for the distinct
 * packaging ids of its items.
 */
using PelnoDex.Business.Cadastros.Pessoa;
using PelnoDex.Business.Operacoes.Estoque;
using PelnoDex.Business.Preferencias.Empresa.EFD;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor;
using PelnoDex.Domain.Enums.Estoque;
using PelnoDex.Domain.Enums.NotaFiscal;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using Veltatec.NFe.Client.Helpers;
using Veltatec.NFe.Client.Results;
using Veltatec.NFe.Client.Servicos;
using Veltatec.NFe.Model.Enums;
using Veltatec.NFe.Util.Utils;
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace PelnoDex.Business.Operacoes.NotaFiscal
{
    /// <summary>
    /// Camada Business para Nota Fiscal de Fornecedor.
    /// </summary>
    public static partial class NotaFiscalFornecedorBusiness
    {
        #region GravarDiscoXML

        /// <summary>
        /// Grava o XML da nota fiscal de fornecedor em disco.
        /// </summary>
        /// <param name="serverPath">Path do webserver.</param>
        /// <param name="notaFiscalFornecedor">Nota fiscal de fornecedor.</param>
        /// <param name="returnStream">Retorno do método.</param>
        /// <returns>Stream</returns>
        public static Stream GravarDiscoXML(string serverPath, NotaFiscalFornecedorVO notaFiscalFornecedor, bool returnStream = true)
        {
            // This check runs before any directory is created. An empty string is not null, so it
            // passes and an empty file is written.
            if (notaFiscalFornecedor.XmlProcesso == null)
            {
                throw new Exception("A nota de fornecedor não foi importada para ser gravada em disco.");
            }

            // The constant is appended to serverPath as is, with no separator added here, so
            // serverPath must already end in the form the constant expects.
            var serverPathNFe = serverPath + PATH_NFE_FORNECEDOR_XML;

            // CreateDirectory also creates any missing parent folders, so a fresh server path
            // works on the first call.
            if (!Directory.Exists(serverPathNFe))
            {
                Directory.CreateDirectory(serverPathNFe);
            }

            // The file is named after the access key and joined with a backslash, so the result is
            // a Windows-style path.
            var nomeArquivo = serverPathNFe + @"\" + notaFiscalFornecedor.Chave + ".xml";

            // An existing file is never overwritten. A second call for the same key keeps the
            // first content on disk, while the returned stream still reflects the current
            // XmlProcesso.
            if (!File.Exists(nomeArquivo))
            {
                using (var fileStream = new FileStream(nomeArquivo, FileMode.Create, FileAccess.Write))
                {
                    // A StreamWriter with no encoding argument writes UTF-8 without a byte-order
                    // mark, and Encoding.UTF8.GetBytes also emits none. When the file is written
                    // in this call, the returned bytes therefore equal the disk content.
                    var streamWriter = new StreamWriter(fileStream);
                    streamWriter.Write(notaFiscalFornecedor.XmlProcesso);
                    streamWriter.Close();
                    streamWriter.Dispose();
                }
            }

            // The stream starts at position 0, and the caller owns it and must dispose it. With
            // returnStream false, the method only writes the file and returns null.
            if (returnStream)
            {
                return new MemoryStream(Encoding.UTF8.GetBytes(notaFiscalFornecedor.XmlProcesso));
            }

            return null;
        }

        #endregion

        #region DownloadNFe

        /// <summary>
        /// Faz o Download da NFe.
        /// </summary>
        /// <param name="empresa">Empresa.</param>
        /// <param name="chave">Chave.</param>
        /// <param name="serverPath">Path do webserver.</param>
        /// <returns>NFeResult</returns>
        public static NFeDistDFeDownloadResult DownloadNFe(EmpresaVO empresa, string chave, string serverPath)
        {
            // The certificate serial comes from company preferences. A null lookup result stops
            // the call before any service is built, and the exception message carries the serial.
            var serialNFe = PreferenciaEmpresaEFDBusiness.GetCertificadoDigitalSerialNFe(empresa);
            var cert = Veltatec.Base.Utils.SignUtils.FindCertificateBySerialNumber(serialNFe, false, true);

            if (cert == null)
            {
                throw new Exception($"Certificado '{serialNFe}' inválido.");
            }

            // The UF of the company's default address picks the SEFAZ endpoint. The address and
            // its municipality must be present, or this chain throws.
            var endereco = PessoaBusiness.GetEnderecoPadrao(empresa.PessoaJuridica.Pessoa);

            var pacote = PreferenciaEmpresaEFDBusiness.GetPacoteLiberacaoNFe(empresa);
            var uf = endereco.Municipio.UF.Sigla;
            var gerarArquivoLog = PreferenciaEmpresaEFDBusiness.IsGerarArquivoLogServicoNFe(empresa);
            // This overload receives no environment argument, unlike the one used for the
            // manifestation event below.
            var servico = SefazServicoFactory.CreateService(pacote, uf, serverPath, gerarArquivoLog);

            var cnpj = empresa.PessoaJuridica.Pessoa.CpfCnpj;

            // The company's own CNPJ is sent with the key, so the request is made as the recipient
            // of the document.
            var resultado = NFeDistribuicaoDFeHelper.EfetuarNFeDistDFeDownload(servico, chave, cnpj, cert);

            // Status 633 and an empty NFeProcXml both throw the same "cStat - xMotivo" text. A
            // caller therefore only ever receives a result that carries the process XML.
            if (resultado.cStat == 633)
            {
                throw new Exception($"{resultado.cStat} - {resultado.xMotivo}");
            }

            if (string.IsNullOrEmpty(resultado.NFeProcXml))
            {
                throw new Exception($"{resultado.cStat} - {resultado.xMotivo}");
            }

            return resultado;
        }

        #endregion

        #region ManifestacaoDestinatario

        /// <summary>
        /// Sends a recipient manifestation event for a key, always as sequence 1. It records the
        /// request and response as a NotaFiscalFornecedorEventoVO, then throws unless the status is
        /// accepted.
        /// </summary>
        public static NFeRecepcaoEventoManifestacaoDestinatarioResult ManifestacaoDestinatario(EmpresaVO empresa, UsuarioVO usuario, string chave, TipoEventoManifestacaoDestinatario tipoEvento, string serverPath, string justificativa)
        {
            var serialNFe = PreferenciaEmpresaEFDBusiness.GetCertificadoDigitalSerialNFe(empresa);
            var cert = Veltatec.Base.Utils.SignUtils.FindCertificateBySerialNumber(serialNFe, false, true);

            if (cert == null)
            {
                throw new Exception($"Certificado '{serialNFe}' inválido.");
            }

            var endereco = PessoaBusiness.GetEnderecoPadrao(empresa.PessoaJuridica.Pessoa);

            var pacote = PreferenciaEmpresaEFDBusiness.GetPacoteLiberacaoNFe(empresa);
            var ambiente = PreferenciaEmpresaEFDBusiness.GetAmbienteNFe(empresa);
            var uf = endereco.Municipio.UF.Sigla;
            var gerarArquivoLog = PreferenciaEmpresaEFDBusiness.IsGerarArquivoLogServicoNFe(empresa);
            var servico = SefazServicoFactory.CreateService(pacote, ambiente, uf, serverPath, gerarArquivoLog);

            var cnpj = empresa.PessoaJuridica?.Pessoa?.CpfCnpj;

            var resultado = NFeRecepcaoEventoManifestacaoDestinatarioHelper.EfetuarManifestacaoDestinatario(servico, 1, chave, tipoEvento, justificativa, cnpj, cert);

            // The event row is built from the raw request and response XML plus the status,
            // protocol and message. The environment and event type are stored as integers.
            var notaFiscalFornecedorEvento = new NotaFiscalFornecedorEventoVO();
            notaFiscalFornecedorEvento.Empresa = empresa;
            notaFiscalFornecedorEvento.Usuario = usuario;
            notaFiscalFornecedorEvento.Chave = chave;
            notaFiscalFornecedorEvento.DataHora = DateTime.Now;
            notaFiscalFornecedorEvento.XmlRequest = resultado.XmlRequest;
            notaFiscalFornecedorEvento.XmlResponse = resultado.XmlResponse;
            notaFiscalFornecedorEvento.Ambiente = ambiente.ToInteger();
            notaFiscalFornecedorEvento.TipoEvento = tipoEvento.ToInteger();
            notaFiscalFornecedorEvento.Sequencia = 1;
            notaFiscalFornecedorEvento.cStat = resultado.cStat;
            notaFiscalFornecedorEvento.NumeroProtocolo = resultado.nProt;
            notaFiscalFornecedorEvento.Mensagem = resultado.Mensagem;
            // Saving happens before the status check, so rejected attempts are also persisted.
            // SaveSingleOperation is not part of any caller's transaction.
            EntityUtils.SaveSingleOperation(notaFiscalFornecedorEvento);

            // Only statuses 135, 136 and 573 return normally. Any other status throws with the
            // helper's Mensagem after the event has already been stored.
            if (!CollectionUtils.In(resultado.cStat, 135, 136, 573))
            {
                throw new Exception(resultado.Mensagem);
            }

            return resultado;
        }

        #endregion

        #region CompararChaveAcessoNFe
        /// <summary>
        /// Validates args.Chave against the invoice's emission month, issuer document, model,
        /// series and number. It throws at the first mismatch and returns nothing.
        /// </summary>
        public static void CompararChaveAcessoNFe(NotaFiscalFornecedorVO notaFiscalFornecedor, NotaFiscalFornecedorArgs args)
        {
            // A model other than 55 or 65 carrying a key is rejected.
            if ((notaFiscalFornecedor.Modelo.Id != "55" && notaFiscalFornecedor.Modelo.Id != "65") && !StringUtils.IsEmpty(args.Chave))
            {
                throw new Exception("Apenas notas fiscais dos modelos 55 e 65 podem ter Chave.");
            }

            if ((notaFiscalFornecedor.Modelo.Id == "55" && notaFiscalFornecedor.Modelo.Id == "65") && StringUtils.IsEmpty(args.Chave))
            {
                throw new Exception("Apenas notas fiscais dos modelos 55 e 65 podem ter Chave.");
            }

            // For other models without a key, the method returns here, and no key field is
            // checked.
            if (notaFiscalFornecedor.Modelo.Id != "55" && notaFiscalFornecedor.Modelo.Id != "65")
            {
                return;
            }

            // FormatDate with "yyMM" gives four characters, a two-digit year followed by a
            // two-digit month. These must equal the year-month segment read from the key, and the
            // day is ignored.
            if (FormaterUtils.FormatDate(notaFiscalFornecedor.DataEmissao, "yyMM") != NFeUtils.GetAnoMesFromChave(args.Chave))
            {
                throw new Exception($"A Data da Chave difere da nota.\nData da Chave: {NFeUtils.GetAnoMesFromChave(args.Chave)}\nData da Nota: {notaFiscalFornecedor.DataEmissao:dd/MM/yyyy}");
            }

            // A CpfCnpj supplied in args takes precedence over the one embedded in the key. The
            // key's CNPJ is used only when args.CpfCnpj is null.
            var cpfCnpj = args.CpfCnpj ?? NFeUtils.GetCnpjFromChave(args.Chave);

            // This is an ordinal string comparison, so both values must use the same formatting,
            // for example digits only on both sides.
            if (notaFiscalFornecedor.Pessoa.CpfCnpj != cpfCnpj)
            {
                throw new Exception("O CNPJ da Chave difere da nota.");
            }

            if (notaFiscalFornecedor.Modelo.Id != NFeUtils.GetModeloFromChave(args.Chave))
            {
                throw new Exception("O Modelo da Chave difere da nota.");
            }

            // Series are compared as integers, so "001" on the invoice matches "1" in the key.
            if (notaFiscalFornecedor.Serie.ToInteger() != NFeUtils.GetSerieFromChave(args.Chave).ToInteger())
            {
                throw new Exception("A Série da Chave difere da nota.");
            }

            // Numero is an integer on the invoice and is compared with the key's number segment
            // after conversion.
            if (notaFiscalFornecedor.Numero != NFeUtils.GetNumeroFromChave(args.Chave).ToInteger())
            {
                throw new Exception("O Número da Chave difere da nota.");
            }
        }
        #endregion

        #region CancelarNotaFiscal

        /// <summary>
        /// Cancela a nota fiscal de fornecedor e apaga os produtos da mesma.
        /// </summary>
        /// <param name="notaFiscalFornecedor">Nota fiscal de fornecedor.</param>
        public static void CancelarNotaFiscal(NotaFiscalFornecedorVO notaFiscalFornecedor)
        {
            try
            {
                var notaFiscalFornecedorItem = new NotaFiscalFornecedorItemVO();
                // Packaging ids are read before the transaction deletes the item rows. Otherwise,
                // the products whose stock needs recalculating after cancellation would no longer
                // be found.
                var items = notaFiscalFornecedorItem.GetAll(
                    ExpressionList.New(
                        () => notaFiscalFornecedorItem.ProdutoEmbalagem.Id),
                    DetachedCriteria.New(
                        () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Empresa.Id == notaFiscalFornecedor.Empresa.Id,
                        () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Pessoa.Id == notaFiscalFornecedor.Pessoa.Id,
                        () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Modelo.Id == notaFiscalFornecedor.Modelo.Id,
                        () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Serie == notaFiscalFornecedor.Serie,
                        () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Numero == notaFiscalFornecedor.Numero));

                // This method opens and owns its own entity manager and transaction. It does not
                // join one held by the caller.
                using (var em = EntityManagerHelper.CreateEntityManager(typeof(Domain.Contracts.PelnoDexEntity), null))
                {
                    try
                    {
                        em.BeginTransaction();

                        // Apaga os itens das devoluções de todas as NFs de devolução canceladas.
                        DeletarItensDeTodasDevolucoesCanceladas(em, notaFiscalFornecedor);

                        // A fresh instance serves as the expression target for the delete
                        // criteria. Rows are matched by company, person, model, series and number,
                        // not by invoice id.
                        notaFiscalFornecedorItem = new NotaFiscalFornecedorItemVO();
                        em.Delete(notaFiscalFornecedorItem,
                            EntityUtils.GetCriteria(
                                () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Empresa.Id == notaFiscalFornecedor.Empresa.Id,
                                () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Pessoa.Id == notaFiscalFornecedor.Pessoa.Id,
                                () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Modelo.Id == notaFiscalFornecedor.Modelo.Id,
                                () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Serie == notaFiscalFornecedor.Serie,
                                () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Numero == notaFiscalFornecedor.Numero));

                        // Items without a product registration are deleted with the same
                        // five-field match as the regular items.
                        var notaFiscalFornecedorItemNaoCadastrado = new NotaFiscalFornecedorItemNaoCadastradoVO();
                        em.Delete(notaFiscalFornecedorItemNaoCadastrado,
                            EntityUtils.GetCriteria(
                                () => notaFiscalFornecedorItemNaoCadastrado.NotaFiscalFornecedor.Empresa.Id == notaFiscalFornecedor.Empresa.Id,
                                () => notaFiscalFornecedorItemNaoCadastrado.NotaFiscalFornecedor.Pessoa.Id == notaFiscalFornecedor.Pessoa.Id,
                                () => notaFiscalFornecedorItemNaoCadastrado.NotaFiscalFornecedor.Modelo.Id == notaFiscalFornecedor.Modelo.Id,
                                () => notaFiscalFornecedorItemNaoCadastrado.NotaFiscalFornecedor.Serie == notaFiscalFornecedor.Serie,
                                () => notaFiscalFornecedorItemNaoCadastrado.NotaFiscalFornecedor.Numero == notaFiscalFornecedor.Numero));

                        // Only Estado and IsEstoqueConfirmado are written, so the other fields of
                        // the passed object are not persisted by this save.
                        notaFiscalFornecedor.Estado = NotaFiscalFornecedorEstado.Cancelada;
                        notaFiscalFornecedor.IsEstoqueConfirmado = false;
                        em.Save(notaFiscalFornecedor, () => notaFiscalFornecedor.Estado, () => notaFiscalFornecedor.IsEstoqueConfirmado);

                        var nfFornecedorFormacaoPrecoItem = new NotaFiscalFornecedorFormacaoPrecoItemVO();

                        // Price-formation items are deleted before their parent price-formation
                        // rows, in child-then-parent order.
                        em.Delete(nfFornecedorFormacaoPrecoItem,
                            EntityUtils.GetCriteria(
                                () => nfFornecedorFormacaoPrecoItem.NotaFiscalFornecedorFormacaoPreco.NotaFiscalFornecedor.Empresa.Id == notaFiscalFornecedor.Empresa.Id,
                                () => nfFornecedorFormacaoPrecoItem.NotaFiscalFornecedorFormacaoPreco.NotaFiscalFornecedor.Pessoa.Id == notaFiscalFornecedor.Pessoa.Id,
                                () => nfFornecedorFormacaoPrecoItem.NotaFiscalFornecedorFormacaoPreco.NotaFiscalFornecedor.Modelo.Id == notaFiscalFornecedor.Modelo.Id,
                                () => nfFornecedorFormacaoPrecoItem.NotaFiscalFornecedorFormacaoPreco.NotaFiscalFornecedor.Serie == notaFiscalFornecedor.Serie,
                                () => nfFornecedorFormacaoPrecoItem.NotaFiscalFornecedorFormacaoPreco.NotaFiscalFornecedor.Numero == notaFiscalFornecedor.Numero));

                        var notaFiscalFornecedorFormacaoPreco = new NotaFiscalFornecedorFormacaoPrecoVO();

                        em.Delete(notaFiscalFornecedorFormacaoPreco,
                            EntityUtils.GetCriteria(
                                () => notaFiscalFornecedorFormacaoPreco.NotaFiscalFornecedor.Empresa.Id == notaFiscalFornecedor.Empresa.Id,
                                () => notaFiscalFornecedorFormacaoPreco.NotaFiscalFornecedor.Pessoa.Id == notaFiscalFornecedor.Pessoa.Id,
                                () => notaFiscalFornecedorFormacaoPreco.NotaFiscalFornecedor.Modelo.Id == notaFiscalFornecedor.Modelo.Id,
                                () => notaFiscalFornecedorFormacaoPreco.NotaFiscalFornecedor.Serie == notaFiscalFornecedor.Serie,
                                () => notaFiscalFornecedorFormacaoPreco.NotaFiscalFornecedor.Numero == notaFiscalFornecedor.Numero));

                        // Everything from the devolution cleanup to the price-formation delete
                        // commits together. Any exception rolls all of it back and rethrows.
                        em.CommitTransaction();
                    }
                    catch
                    {
                        em.RollbackTransaction();
                        throw;
                    }
                }

                // Stock recalculation runs after the commit and outside the transaction. If it
                // throws, the cancellation stays committed and the exception reaches the caller.
                // The ids are made distinct, the CFOP is null, and the invoice's DataLancamento is
                // used.
                EstoqueBusiness.ExecuteProcedureCalcularEstoque(
                    notaFiscalFornecedor.Empresa,
                    notaFiscalFornecedor.Operacao.Id,
                    items.Select(x => x.ProdutoEmbalagem.Id).Distinct(),
                    new[] { TipoOperacaoEstoqueEnum.EntradaFornecedorNFe },
                    (EfdCfopVO)null,
                    notaFiscalFornecedor.DataLancamento);
            }
            catch
            {
                throw;
            }
        }
        #endregion

        #region ConfirmarEstoque

        /// <summary>
        /// Realiza a confirmação do estoque.
        /// </summary>
        /// <param name="usuario">Usuário.</param>
        /// <param name="notaFiscalFornecedor">Nota fiscal de fornecedor.</param>
        public static void ConfirmarEstoque(UsuarioVO usuario, NotaFiscalFornecedorVO notaFiscalFornecedor)
        {
            // Wraps the overload that takes an entity manager in a transaction owned here. Callers
            // that already hold a transaction can call the em overload directly.
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(Domain.Contracts.PelnoDexEntity), null))
            {
                try
                {
                    em.BeginTransaction();

                    ConfirmarEstoque(em, usuario, notaFiscalFornecedor);

                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }
        #endregion

        #region ConfirmarEstoque

        /// <summary>
        /// Realiza a confirmação do estoque.
        /// </summary>
        /// <param name="em">Entity manager.</param>
        /// <param name="usuario">Usuário.</param>
        /// <param name="notaFiscalFornecedor">Nota fiscal de fornecedor.</param>
        public static void ConfirmarEstoque(IEntityManager em, UsuarioVO usuario, NotaFiscalFornecedorVO notaFiscalFornecedor)
        {
            // Only the three confirmation fields are saved, namely the flag, the user and the
            // local DateTime.Now timestamp.
            notaFiscalFornecedor.IsEstoqueConfirmado = true;
            notaFiscalFornecedor.UsuarioEstoqueConfirmado = usuario;
            notaFiscalFornecedor.DataHoraEstoqueConfirmado = DateTime.Now;
            em.Save(notaFiscalFornecedor, () => notaFiscalFornecedor.IsEstoqueConfirmado, () => notaFiscalFornecedor.UsuarioEstoqueConfirmado, () => notaFiscalFornecedor.DataHoraEstoqueConfirmado);

            var notaFiscalFornecedorItem = new NotaFiscalFornecedorItemVO();
            // Items are read through the same em, so the query runs inside the caller's
            // transaction, after the confirmation save.
            var items = em.GetAllList(
                notaFiscalFornecedorItem,
                ExpressionList.New(
                    () => notaFiscalFornecedorItem.ProdutoEmbalagem.Id),
                DetachedCriteria.New(
                    () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Empresa.Id == notaFiscalFornecedor.Empresa.Id,
                    () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Pessoa.Id == notaFiscalFornecedor.Pessoa.Id,
                    () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Modelo.Id == notaFiscalFornecedor.Modelo.Id,
                    () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Serie == notaFiscalFornecedor.Serie,
                    () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Numero == notaFiscalFornecedor.Numero));

            // Unlike CancelarNotaFiscal, the recalculation takes em and therefore runs inside the
            // transaction, so a failure here also undoes the confirmation.
            EstoqueBusiness.ExecuteProcedureCalcularEstoque(
                em,
                notaFiscalFornecedor.Empresa,
                notaFiscalFornecedor.Operacao.Id,
                items.Select(x => x.ProdutoEmbalagem.Id).Distinct(),
                new[] { TipoOperacaoEstoqueEnum.EntradaFornecedorNFe },
                (EfdCfopVO)null,
                notaFiscalFornecedor.DataLancamento
                );
        }
        #endregion

        #region ReclassificarNotaFiscal

        /// <summary>
        /// Reclassifica a nota fiscal colocando o estado Nf1.
        /// </summary>
        /// <param name="usuario">Usuário.</param>
        /// <param name="notaFiscalFornecedor">Nota fiscal de fornecedor.</param>
        public static void ReclassificarNotaFiscal(UsuarioVO usuario, NotaFiscalFornecedorVO notaFiscalFornecedor)
        {
            // Uses the same ownership pattern as ConfirmarEstoque. A new entity manager wraps the
            // em overload in a transaction, commits on success, and rolls back and rethrows on any
            // exception.
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(Domain.Contracts.PelnoDexEntity), null))
            {
                try
                {
                    em.BeginTransaction();

                    ReclassificarNotaFiscal(em, usuario, notaFiscalFornecedor);

                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }
        #endregion
    }
}
