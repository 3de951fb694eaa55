/*
 * Resolves the client for a point-of-sale attendance from a consumer-identification request,
 * creating or updating the related records as it goes. It first picks a client id from the
 * request, or from the attendance if the request has none, and refuses the default consumer. With
 * no id, it looks the person up by CPF/CNPJ. It then saves the person and, when new, its legal- or
 * natural-person record and a client. After that it syncs the optional photo, address, e-mail and
 * phone. Last, it rebuilds the attendance's identification rows. Every read and write goes through
 * the same IEntityManager, and the person is saved before anything that points to its Id.
 */
using Veltatec.Base.Utils;
using Veltatec.Base.Validators;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Business.Operacoes.Upload;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Operacao.Estoque;
using PelnoDex.Domain.Entities.Upload;
using PelnoDex.Domain.Enums.Pessoa;
using PelnoDex.PDV.Model.Models.Operacoes.Atendimento;
using PelnoDex.PDV.Web.Config;
using System;
using System.Data;
using System.Data.SqlTypes;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;

namespace PelnoDex.PDV.Web.IntegratorBusiness
{
    public static partial class PelnoDexIntegratorBusiness
    {

        /// <summary>
        /// Returns the existing or newly created client, and throws InvalidOperationException on
        /// any validation failure. Because each write is issued through em as it happens, a throw
        /// after the person save leaves earlier writes to whatever transaction handling em's caller
        /// provides.
        /// </summary>
        public static ClienteVO CadastrarClienteSeNaoExistir(IEntityManager em, AtendimentoVO atendimentoElretec, AtendimentoIdentificaConsumidor atendimentoIdentificaConsumidor, UsuarioVO usuarioElretec)
        {
            /* Tratamentos da existência e integridade do cliente informado */

            double? clienteId = atendimentoIdentificaConsumidor.ClienteId;
            var clienteConsumidorId = GetClienteConsumidorId(em, atendimentoElretec.Empresa);

            // The default consumer returned by GetClienteConsumidorId for the attendance's company
            // may never be identified or edited through this path.
            if (clienteId == clienteConsumidorId)
            {
                throw new InvalidOperationException($"Cliente '{clienteId}' é consumidor padrão do Sistema Gestor. Não é permitido essa operação.");
            }

            // The attendance's own client is used only when the request carries no id and that
            // client is not the default consumer. For example, a request with no ClienteId on an
            // attendance whose client is 57 (not the consumer id) proceeds as client 57.
            if (clienteId == null && atendimentoElretec.Cliente != null && atendimentoElretec.Cliente.Id != clienteConsumidorId)
            {
                clienteId = atendimentoElretec.Cliente.Id;
            }

            var cpfCnpj = atendimentoIdentificaConsumidor.CpfCnpj;
            var ieProdutor = atendimentoIdentificaConsumidor.IeProdutor;

            PessoaVO pessoaElretec = null;
            ClienteVO clienteElretec = null;

            if (clienteId != null)
            {
                // Both a missing client and a client without a person are rejected before anything
                // is written.
                var cliente = GetCliente(em, clienteId.Value);

                if (cliente == null)
                {
                    throw new InvalidOperationException($"Cliente '{clienteId}' inválido no Sistema Gestor.");
                }
                else if (cliente.Pessoa == null)
                {
                    throw new InvalidOperationException($"Cliente '{clienteId} ({cliente.DefaultText})' com inconsistência no cadastro de pessoa no Sistema Gestor.");
                }

                // Holds only the id and person, so the client row itself is never re-saved below:
                // the creation step runs only while clienteElretec is still null.
                clienteElretec = new ClienteVO();
                clienteElretec.SetEntityId(cliente.Id);
                clienteElretec.Pessoa = cliente.Pessoa;

                pessoaElretec = cliente.Pessoa;
            }
            else
            {
                // CPF/CNPJ is required and checked only on this branch. When a client id was
                // found, the request's value is written to the person as it arrives.
                if (string.IsNullOrEmpty(cpfCnpj))
                {
                    throw new InvalidOperationException("CPF/CNPJ não poder ser vazio.");
                }
                else if (!ValidatorHelper.ValidarCnpjCpf(cpfCnpj))
                {
                    throw new InvalidOperationException($"CPF/CNPJ '{cpfCnpj}' inválido.");
                }

                pessoaElretec = new PessoaVO();

                // Looks up by CPF/CNPJ together with the rural producer IE. A null result leaves
                // pessoaElretec null, so a new person is created further down.
                pessoaElretec = GetPessoaByCpfCnpj(em, cpfCnpj, ieProdutor);

                // Se a pessoa existir, verifica se é cliente
                if (pessoaElretec != null)
                {
                    // Stays null when the person exists but has no client, so a client row is
                    // added for that person later.
                    clienteElretec = GetClienteByPessoa(em, pessoaElretec);
                }
            }

            string nomeRazao = atendimentoIdentificaConsumidor.NomeRazao;
            string endereco = atendimentoIdentificaConsumidor.Endereco;
            string bairro = atendimentoIdentificaConsumidor.Bairro;
            double? municipioId = atendimentoIdentificaConsumidor.MunicipioId;
            string cep = atendimentoIdentificaConsumidor.Cep;
            // An empty street number is stored as "S/N".
            string numero = string.IsNullOrEmpty(atendimentoIdentificaConsumidor.Numero) ? "S/N" : atendimentoIdentificaConsumidor.Numero;
            string complemento = atendimentoIdentificaConsumidor.Complemento;
            string enderecoTipo = atendimentoIdentificaConsumidor.EnderecoTipo;
            // Defaults for non-delivery requests: the saved address becomes the default, and an
            // existing address is searched instead of always inserting a new one.
            bool isEnderecoPadrao = true;
            bool isEnderecoNovo = false;

            // Only delivery requests carry the default/new address flags and must fill name,
            // address, neighborhood, municipality and CEP. They are checked in that order, and the
            // first empty one throws.
            if (atendimentoIdentificaConsumidor is AtendimentoIdentificaConsumidorDelivery atentimentoDelivery)
            {
                isEnderecoPadrao = atentimentoDelivery.IsEnderecoPadrao;
                isEnderecoNovo = atentimentoDelivery.IsEnderecoNovo;

                if (string.IsNullOrEmpty(nomeRazao))
                {
                    throw new InvalidOperationException($"O Nome do cliente não pode ser vázio.");
                }
                else if (string.IsNullOrEmpty(endereco))
                {
                    throw new InvalidOperationException($"O Endereço do cliente não pode ser vázio.");
                }
                else if (string.IsNullOrEmpty(bairro))
                {
                    throw new InvalidOperationException($"O Bairro do cliente não pode ser vázio.");
                }
                else if (municipioId == null)
                {
                    throw new InvalidOperationException($"O Município do cliente não pode ser vázio.");
                }
                else if (string.IsNullOrEmpty(cep))
                {
                    throw new InvalidOperationException($"O CEP do endereço do cliente não pode ser vázio.");
                }
            }

            string rgIe = atendimentoIdentificaConsumidor.RgIe;

            // An empty RG/IE is stored as a single dot.
            if (string.IsNullOrEmpty(rgIe)) { rgIe = "."; }

            // For an existing person, only name, CPF/CNPJ, RG/IE, producer IE and the change date
            // are written. FormatValues normalizes the four text fields first.
            if (pessoaElretec != null)
            {
                pessoaElretec.NomeRazao = nomeRazao;
                pessoaElretec.CpfCnpj = cpfCnpj;
                pessoaElretec.RgIe = rgIe;
                pessoaElretec.IeProdutor = ieProdutor;
                pessoaElretec.DataAlteracao = DateTime.Now;
                pessoaElretec.FormatValues(e => e.NomeRazao, e => e.CpfCnpj, e => e.RgIe, e => e.IeProdutor);
                em.Save(pessoaElretec, () => pessoaElretec.NomeRazao, () => pessoaElretec.CpfCnpj, () => pessoaElretec.RgIe, () => pessoaElretec.IeProdutor, () => pessoaElretec.DataAlteracao);
            }
            else
            {
                pessoaElretec = new PessoaVO();
                pessoaElretec.NomeRazao = nomeRazao;
                pessoaElretec.CpfCnpj = cpfCnpj;
                pessoaElretec.RgIe = rgIe;
                pessoaElretec.IeProdutor = ieProdutor;
                pessoaElretec.DataInclusao = DateTime.Now;
                pessoaElretec.DataAlteracao = DateTime.Now;
                // Person type and IE indicator follow the document length. A 14-character value
                // yields "J" with ICMSPagamentoAVista, while an 11-digit CPF yields "F" with
                // NaoContribuinte.
                pessoaElretec.TipoPessoa = cpfCnpj.Length == 14 ? "J" : "F";
                pessoaElretec.IndicadorIe = cpfCnpj.Length == 14 ? PessoaIndicadorIeEnum.ICMSPagamentoAVista : PessoaIndicadorIeEnum.NaoContribuinte;
                pessoaElretec.FormatValues(e => e.NomeRazao, e => e.CpfCnpj, e => e.RgIe, e => e.IeProdutor);
                em.Save(pessoaElretec, () => pessoaElretec.NomeRazao, () => pessoaElretec.CpfCnpj, () => pessoaElretec.RgIe, () => pessoaElretec.IeProdutor, () => pessoaElretec.DataInclusao, () => pessoaElretec.DataAlteracao, () => pessoaElretec.TipoPessoa, () => pessoaElretec.IndicadorIe);

                // The same length test picks the sub-record. The legal-person foundation date
                // takes the inclusion date, and the natural-person record gets Sexo "M".
                if (cpfCnpj.Length == 14)
                {
                    var pessoaJuridicaElretec = new PessoaJuridicaVO
                    {
                        Pessoa = pessoaElretec,
                        DataFundacao = pessoaElretec.DataInclusao
                    };
                    em.Save(pessoaJuridicaElretec, () => pessoaJuridicaElretec.Pessoa, () => pessoaJuridicaElretec.DataFundacao);
                }
                else
                {
                    var pessoaFisicaElretec = new PessoaFisicaVO
                    {
                        Pessoa = pessoaElretec,
                        Sexo = "M"
                    };
                    em.Save(pessoaFisicaElretec, () => pessoaFisicaElretec.Pessoa, () => pessoaFisicaElretec.Sexo);
                }
            }


            // Created only when no client was found, and linked to the person that was just saved
            // so its Id is set.
            if (clienteElretec == null)
            {
                clienteElretec = new ClienteVO
                {
                    Pessoa = pessoaElretec
                };
                em.Save(clienteElretec, () => clienteElretec.Pessoa);
            }

            string email = atendimentoIdentificaConsumidor.Email;
            string fone = atendimentoIdentificaConsumidor.Fone;

            // Only Gourmet requests sync the photo and clear e-mails and phones when those fields
            // arrive empty. Other request types leave the stored photo, e-mails and phones as they
            // are.
            if (atendimentoIdentificaConsumidor is AtendimentoIdentificaConsumidorGourmet)
            {
                /* Imagem */
                var imagemBytes = atendimentoIdentificaConsumidor.Imagem;
                if (imagemBytes != null)
                {
                    // The received image is compressed. It is unzipped here so the MD5 checksum is
                    // taken over the raw picture.
                    var bytes = CompressUtils.UnZipToBytes(imagemBytes);

                    // Verifica se já existe o mesmo checksum salvo
                    string checksum = EncryptUtils.EncryptMd5(bytes).ToUpper();

                    var arquivoUpload = new ArquivoUploadVO();

                    // Checks for any upload with the same uncompressed checksum, filtering on
                    // checksum alone. A picture already stored anywhere is not stored again, and
                    // the current links are left as they are.
                    var maxArquivoSubQuery = QueryCommand.Of(em, arquivoUpload)
                        .Select(() => arquivoUpload.Id)
                        .Where(DetachedCriteria.New(() => arquivoUpload.Checksum == checksum))
                        .Max(1);

                    bool hasArquivoMaxId = DataUtils.Any(em, maxArquivoSubQuery);

                    if (!hasArquivoMaxId)
                    {
                        // Reuses this client's registration operation when one exists, or creates
                        // it. The literals 0 and 19 are passed the same way to both calls and to
                        // the deletion lookup further down.
                        var operacaoCadastro = UploadBusiness.GetOperacaoCadastro(em, 0, 19, clienteElretec.Id.Value) ?? OperacaoBusiness.SaveOperacaoUpload(em, clienteElretec, 0, atendimentoElretec.Empresa, usuarioElretec, 19);

                        arquivoUpload = new ArquivoUploadVO();
                        arquivoUpload.Operacao = operacaoCadastro.Operacao;
                        // Arquivo keeps the bytes exactly as received, compressed. Checksum and
                        // TamanhoArquivo describe the unzipped picture, and CompressedChecksum
                        // describes the received bytes.
                        arquivoUpload.Arquivo = imagemBytes;
                        arquivoUpload.Checksum = EncryptUtils.EncryptMd5(bytes).ToUpper();
                        arquivoUpload.TamanhoArquivo = bytes.Length;
                        arquivoUpload.CompressedChecksum = EncryptUtils.EncryptMd5(imagemBytes).ToUpper();
                        arquivoUpload.IsImage = true;

                        // The thumbnail is produced by ResizeImage with 70, re-encoded as JPEG,
                        // then zipped before being stored.
                        var image = ResizeImage(bytes, 70);

                        using (MemoryStream memoryStream = new MemoryStream())
                        {
                            image.Save(memoryStream, System.Drawing.Imaging.ImageFormat.Jpeg);

                            byte[] imageMiniatura = memoryStream.ToArray();

                            arquivoUpload.Miniatura = CompressUtils.Zip(imageMiniatura);
                        }

                        arquivoUpload.Comentario = "Identificação PDV";
                        arquivoUpload.DataEnvio = DateTime.Now;
                        // The file name carries the send time to the minute, so two uploads in the
                        // same minute share a name.
                        arquivoUpload.NomeArquivo = $"IdentificacaoPDV_{arquivoUpload.DataEnvio.FormatDate("yyyyMMdd_HHmm")}.jpg";
                        em.Save(arquivoUpload);

                        var arquivoOperacao = new ArquivoOperacaoVO();
                        arquivoOperacao.Arquivo = arquivoUpload;
                        arquivoOperacao.Operacao = arquivoUpload.Operacao;
                        arquivoOperacao.DataModificacao = arquivoUpload.DataEnvio;
                        // The new link is saved as the default first, so its row exists before the
                        // reset below, which excludes it by file id.
                        arquivoOperacao.IsPadrao = true;
                        em.Save(arquivoOperacao);

                        // The same object is reused as the update template. Setting IsPadrao to
                        // false here is what the Set clause writes.
                        arquivoOperacao.IsPadrao = false;

                        // Clears the default flag on every other file linked to the same operation
                        // and company, leaving the new photo as the one default.
                        var arquivoOperacaoUpdateCommand = UpdateCommand.Update(em, arquivoOperacao, true)
                            .Set(() => arquivoOperacao.IsPadrao)
                            .Where(DetachedCriteria.New(
                                    () => arquivoOperacao.Arquivo.Operacao.Id == arquivoUpload.Operacao.Id,
                                    () => arquivoOperacao.Arquivo.Operacao.Empresa.Id == arquivoUpload.Operacao.Empresa.Id,
                                    () => arquivoOperacao.Arquivo.Id != arquivoUpload.Id
                            ));

                        arquivoOperacaoUpdateCommand.Execute();
                    }
                }
                else
                {
                    // With no image, the client's registration operation is removed along with its
                    // data. The file links go first, then the uploads, then the operation they
                    // reference.
                    var operacaoCadastro = UploadBusiness.GetOperacaoCadastro(em, 0, 19, clienteElretec.Id.Value);

                    if (operacaoCadastro != null)
                    {
                        var arquivoOperacao = new ArquivoOperacaoVO();
                        em.Delete(arquivoOperacao, DetachedCriteria.New(() => arquivoOperacao.Operacao.Id == operacaoCadastro.Operacao.Id, () => arquivoOperacao.Operacao.Empresa.Id == operacaoCadastro.Operacao.Empresa.Id));

                        var arquivoUpload = new ArquivoUploadVO();
                        em.Delete(arquivoUpload, DetachedCriteria.New(() => arquivoUpload.Operacao.Id == operacaoCadastro.Operacao.Id, () => arquivoUpload.Operacao.Empresa.Id == operacaoCadastro.Operacao.Empresa.Id));

                        em.Delete(operacaoCadastro);
                    }
                }

                if (string.IsNullOrEmpty(email))
                {
                    var pessoaEmailElretec = new PessoaEmailVO();
                    // An empty e-mail removes all of this person's e-mails. The same rule applies
                    // to phones just below.
                    em.Delete(pessoaEmailElretec, DetachedCriteria.New(() => pessoaEmailElretec.Pessoa.Id == pessoaElretec.Id));
                }
                if (string.IsNullOrEmpty(fone))
                {
                    var pessoaFoneElretec = new PessoaFoneVO();
                    em.Delete(pessoaFoneElretec, DetachedCriteria.New(() => pessoaFoneElretec.Pessoa.Id == pessoaElretec.Id));
                }
            }

            // Stays null when no address is given, and is then passed as null to the
            // identification builder.
            PessoaEnderecoVO pessoaEnderecoElretec = null;

            /* Habilita a gravação do endereço */
            if (!string.IsNullOrEmpty(endereco))
            {

                BairroVO bairroElretec = null;
                /* Bairro */
                if (!string.IsNullOrEmpty(bairro))
                {
                    bairroElretec = new BairroVO();

                    // Looks up the neighborhood by exact name and selects only its Id, so the
                    // result carries just the key. A missing name is inserted as a new
                    // neighborhood.
                    bairroElretec = QueryCommand.Of(em, bairroElretec)
                        .Select(() => bairroElretec.Id)
                        .Where(DetachedCriteria.New(() => bairroElretec.Nome == bairro))
                        .Max(1)
                        .ToArray<BairroVO>()
                        .FirstOrDefault();

                    if (bairroElretec == null)
                    {
                        bairroElretec = new BairroVO { Nome = bairro };
                        em.Save(bairroElretec);
                    }
                }

                pessoaEnderecoElretec = new PessoaEnderecoVO();

                // When a new address is requested, the blank instance is kept, and the save below
                // inserts a new row.
                if (!isEnderecoNovo)
                {
                    var enderecoIdQuery = DetachedCriteria.New(() => pessoaEnderecoElretec.Pessoa.Id == pessoaElretec.Id);
                    OrderBy[] orderByCriteria = null;
                    int enderecoQueryMax = 1;

                    var enderecoId = atendimentoIdentificaConsumidor.EnderecoId;

                    // With an explicit address id, the search is restricted to that id for this
                    // person, and a miss throws. Without one, it matches the description with LIKE
                    // and sorts default first, then newest. Up to two rows are read but only the
                    // first is used, and a miss falls back to a new address.
                    if (enderecoId != null)
                    {
                        enderecoIdQuery.Add(() => pessoaEnderecoElretec.Id == enderecoId);
                        orderByCriteria = OrderByDesc.NewArray(() => pessoaEnderecoElretec.Id);
                    }
                    else
                    {
                        enderecoIdQuery.Add(() => pessoaEnderecoElretec.Descricao.IsLike(endereco));
                        orderByCriteria = OrderByDesc.NewArray(() => pessoaEnderecoElretec.Padrao, () => pessoaEnderecoElretec.Id);
                        enderecoQueryMax = 2;
                    }

                    // EnderecoTipo.Descricao is selected so the type comparison below can tell
                    // whether the type changed.
                    var enderecoIdCommand = QueryCommand.Of(em, pessoaEnderecoElretec)
                        .Select(() => pessoaEnderecoElretec.Id, () => pessoaEnderecoElretec.EnderecoTipo.Descricao)
                        .Where(enderecoIdQuery)
                        .OrderBy(orderByCriteria)
                        .Max(enderecoQueryMax);

                    pessoaEnderecoElretec = enderecoIdCommand.ToArray<PessoaEnderecoVO>().FirstOrDefault();

                    if (pessoaEnderecoElretec == null)
                    {
                        if (enderecoId != null)
                        {
                            throw new InvalidOperationException($"Endereço '{enderecoId}' inválido no Sistema Gestor.");
                        }

                        pessoaEnderecoElretec = new PessoaEnderecoVO();
                    }
                }

                // The type is replaced only when one is supplied and differs from the stored one.
                // The newest type with that description is reused; otherwise a new type is saved.
                if (!string.IsNullOrEmpty(enderecoTipo) && (pessoaEnderecoElretec.EnderecoTipo == null || pessoaEnderecoElretec.EnderecoTipo.Descricao != enderecoTipo))
                {
                    PessoaEnderecoTipoVO pessoaEnderecoTipoElretec = new PessoaEnderecoTipoVO();

                    var pessoaEnderecoTipoQc = QueryCommand.Of(em, pessoaEnderecoTipoElretec)
                        .Select(() => pessoaEnderecoTipoElretec.Id, () => pessoaEnderecoTipoElretec.Descricao)
                        .Where(DetachedCriteria.New(() => pessoaEnderecoTipoElretec.Descricao == enderecoTipo))
                        .OrderBy(OrderByDesc.New(() => pessoaEnderecoTipoElretec.Id))
                        .Max(1);

                    pessoaEnderecoTipoElretec = pessoaEnderecoTipoQc.ToArray<PessoaEnderecoTipoVO>().FirstOrDefault();

                    /* Salva novo tipo */
                    if (pessoaEnderecoTipoElretec == null)
                    {
                        pessoaEnderecoTipoElretec = new PessoaEnderecoTipoVO() { Descricao = enderecoTipo };
                        em.Save(pessoaEnderecoTipoElretec);
                    }

                    pessoaEnderecoElretec.EnderecoTipo = pessoaEnderecoTipoElretec;
                }

                MunicipioVO municipioElretec = null;
                // The municipality is loaded only when an id is given. Otherwise the address is
                // saved with no municipality, which cannot happen for delivery requests because
                // they require one.
                if (municipioId != null)
                {
                    municipioElretec = GetMunicipio(em, municipioId.Value);
                }

                // The request values overwrite every field of the found address. An empty
                // neighborhood leaves Bairro null.
                pessoaEnderecoElretec.Pessoa = pessoaElretec;
                pessoaEnderecoElretec.Cep = cep;
                pessoaEnderecoElretec.Descricao = endereco;
                pessoaEnderecoElretec.Numero = numero;
                pessoaEnderecoElretec.Complemento = complemento;
                pessoaEnderecoElretec.Bairro = bairroElretec;
                pessoaEnderecoElretec.Municipio = municipioElretec;
                pessoaEnderecoElretec.Padrao = isEnderecoPadrao;
                em.Save(pessoaEnderecoElretec);

                // Runs after the save so the new address Id is known. All of the person's other
                // addresses are then set to non-default.
                if (isEnderecoPadrao)
                {
                    var pessoaEnderecoElretecVO = new PessoaEnderecoVO() { Padrao = false };

                    var pessoaEnderecoPadraoCmd = UpdateCommand.Update(em, pessoaEnderecoElretecVO, true)
                        .Set(() => pessoaEnderecoElretecVO.Padrao)
                        .Where(DetachedCriteria.New(() => pessoaEnderecoElretecVO.Pessoa.Id == pessoaElretec.Id, () => pessoaEnderecoElretecVO.Id != pessoaEnderecoElretec.Id));

                    pessoaEnderecoPadraoCmd.Execute();
                }
            }

            /* Verifica e-mail */
            if (!string.IsNullOrEmpty(email))
            {
                var pessoaEmailElretec = new PessoaEmailVO();
                // An e-mail is added only if this exact address is not yet recorded for the
                // person. Existing e-mails are never removed here.
                pessoaEmailElretec = em.GetAllList(pessoaEmailElretec, DetachedCriteria.New(() => pessoaEmailElretec.Pessoa.Id == pessoaElretec.Id, () => pessoaEmailElretec.Email == email), 1).FirstOrDefault();
                if (pessoaEmailElretec == null)
                {
                    pessoaEmailElretec = new PessoaEmailVO();
                    pessoaEmailElretec.Pessoa = pessoaElretec;
                    pessoaEmailElretec.Email = email;
                    em.Save(pessoaEmailElretec);
                }
            }

            /* Verifica telefone */
            if (!string.IsNullOrEmpty(fone))
            {
                var pessoaFoneElretec = new PessoaFoneVO();
                // Reuses the person's row with the same number, if there is one, or starts a new
                // row.
                pessoaFoneElretec = em.GetAllList(pessoaFoneElretec, DetachedCriteria.New(() => pessoaFoneElretec.Pessoa.Id == pessoaElretec.Id, () => pessoaFoneElretec.Fone == fone), 1).FirstOrDefault();
                pessoaFoneElretec = pessoaFoneElretec != null ? pessoaFoneElretec : new PessoaFoneVO();

                if (pessoaFoneElretec.FoneTipo == null)
                {
                    var tipo = new PessoaFoneTipoVO();
                    // A phone without a type receives the first phone type that the Id query
                    // returns.
                    pessoaFoneElretec.FoneTipo = em.Query(tipo, ExpressionList.New(() => tipo.Id), 0, 1).ToArray<PessoaFoneTipoVO>().FirstOrDefault();
                }

                pessoaFoneElretec.Pessoa = pessoaElretec;
                pessoaFoneElretec.Fone = fone;
                pessoaFoneElretec.Padrao = true;
                em.Save(pessoaFoneElretec);

                // The saved phone's Id is kept because pessoaFoneElretec is replaced next by the
                // update template.
                var pessoaFoneId = pessoaFoneElretec.Id;


                /* Executa a troca do telefone padrão */

                pessoaFoneElretec = new PessoaFoneVO() { Padrao = false };

                // Every other phone of the person loses the default flag, so the phone just saved
                // is the only default.
                var pessoaFonePaginaUpdateCmd = UpdateCommand.Update(em, pessoaFoneElretec, true)
                    .Set(() => pessoaFoneElretec.Padrao)
                    .Where(DetachedCriteria.New(() => pessoaFoneElretec.Pessoa.Id == pessoaElretec.Id, () => pessoaFoneElretec.Id != pessoaFoneId));

                pessoaFonePaginaUpdateCmd.Execute();
            }

            var identificaConsumidorElretec = new AtendimentoIdentificacaoConsumidorVO();
            // Removes this attendance's existing identification rows, matched by attendance and
            // company, so earlier rows do not remain next to those that
            // GerarAtendimentoIdentificacaoConsumidor builds from the values gathered above.
            em.Delete(identificaConsumidorElretec, DetachedCriteria.New(() => identificaConsumidorElretec.Atendimento.Id == atendimentoElretec.Id, () => identificaConsumidorElretec.Atendimento.Empresa.Id == atendimentoElretec.Empresa.Id));

            #region Monsta os objetos de identificação

            /* Atendimento Identifica Consumidor  */
            GerarAtendimentoIdentificacaoConsumidor(em, atendimentoElretec, nomeRazao, cpfCnpj, rgIe, ieProdutor, endereco, numero, bairro, cep, fone, email, complemento, enderecoTipo, isEnderecoPadrao, pessoaEnderecoElretec);

            #endregion Monsta os objetos de identificação

            // This is the id-only client when an id was given, the person's existing client, or
            // the newly created client.
            return clienteElretec;
        }

    }
}
