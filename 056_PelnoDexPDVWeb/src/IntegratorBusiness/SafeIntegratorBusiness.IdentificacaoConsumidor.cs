/*
 * Identifies the consumer of a point-of-sale sale. It finds or registers a customer record,
 * rewrites that record's documents, address, contact data and, for one request kind, its photo,
 * then replaces the sale's identification row (VendaEcfVO). IdentificarConsumidorAtendimento is
 * the table-service entry: GetOrNewVendaComAtendimentoMesa supplies the open sale for a comanda,
 * CadastrarClienteSeNaoExistir resolves the customer, and the customer is then linked to that
 * sale. GetClienteIdentificacao handles a PDV identification: it either registers the customer or
 * only writes the identification row and returns the default consumer id. Every write goes through
 * the one IEntityManager, and each Save lists the fields it writes.
 */
using Veltatec.Base.Utils;
using Veltatec.Base.Validators;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using PelnoDex.PDV.Model.Models.Operacoes.Atendimento;
using Safe.Domain.Entities.Cadastro.Atendimento;
using Safe.Domain.Entities.Cadastro.Cliente;
using Safe.Domain.Entities.Cadastro.Empresa;
using Safe.Domain.Entities.Operacao.Atendimento;
using Safe.Domain.Entities.Operacao.Venda;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;

namespace PelnoDex.PDV.Web.IntegratorBusiness
{
    public static partial class SafeIntegratorBusiness
    {
        /// <summary>
        /// The customer fields an identification compares and rewrites.
        /// </summary>
        private static IEnumerable<Expression<Func<object>>> GetClienteExpressions()
        {
            // The instance only anchors the expressions and none of its values are read. The list
            // is passed to the customer lookups as the fields to fetch.
            var cliente = new ClienteSafeVO();
            return ExpressionList.New(() => cliente.Id, () => cliente.NomeRazao, () => cliente.CpfCnpj,
                () => cliente.RgIe, () => cliente.InscricaoProdutor);
        }

        /// <summary>
        /// Resolves the customer in this order: the request's ClienteId, then the sale's current
        /// customer unless that is the default consumer, then a lookup by CPF/CNPJ plus producer
        /// registration. It returns a customer that is either found or newly created, or it throws,
        /// and it also rewrites the sale's identification row.
        /// </summary>
        public static ClienteSafeVO CadastrarClienteSeNaoExistir(IEntityManager em, PdvVendaVO vendaSafe, AtendimentoIdentificaConsumidor atendimentoIdentificaConsumidor, string usuario)
        {
            var clienteId = atendimentoIdentificaConsumidor.ClienteId;
            var clienteConsumidorId = GetClienteConsumidorId(em);

            // The request may not name the default consumer outright. A null ClienteId compares
            // unequal here, so it falls through to the next step.
            if (clienteId == clienteConsumidorId)
            {
                throw new InvalidOperationException($"Cliente '{clienteId}' é consumidor padrão do Sistema Gestor. Não é permitido essa operação.");
            }

            // Example: with no ClienteId, sale customer 57 and default consumer 1, clienteId
            // becomes 57 and that existing customer is overwritten with the request data. If the
            // sale still points at the default consumer, the lookup by CPF/CNPJ is used instead.
            if (!clienteId.HasValue && !(vendaSafe.Cliente == clienteConsumidorId))
            {
                clienteId = vendaSafe.Cliente;
            }

            var cpfCnpj = atendimentoIdentificaConsumidor.CpfCnpj;
            var inscricaoProdutor = atendimentoIdentificaConsumidor.IeProdutor;
            ClienteSafeVO clienteSafe = null;
            if (clienteId.HasValue)
            {
                // A known id that matches no row is an error. No new customer is created in that
                // case.
                clienteSafe = GetCliente(em, clienteId.Value, GetClienteExpressions());
                if (clienteSafe == null)
                {
                    throw new InvalidOperationException($"Cliente '{clienteId}' inválido no Sistema Gestor.");
                }
            }
            else
            {
                // CPF/CNPJ is checked only on this branch. When an id was resolved, the request's
                // CpfCnpj is written below as given, even if empty.
                if (String.IsNullOrEmpty(cpfCnpj))
                {
                    throw new InvalidOperationException($"CPF/CNPJ não poder ser vazio.");
                }

                if (!ValidatorHelper.ValidarCnpjCpf(cpfCnpj))
                {
                    throw new InvalidOperationException($"CPF/CNPJ '{cpfCnpj}' inválido.");
                }

                // A null result here leads to a new customer being created further down.
                clienteSafe = GetClienteByCpfCnpj(em, cpfCnpj, inscricaoProdutor, GetClienteExpressions());
            }

            var nomeRazao = atendimentoIdentificaConsumidor.NomeRazao;
            var endereco = atendimentoIdentificaConsumidor.Endereco;
            var bairro = atendimentoIdentificaConsumidor.Bairro;
            var municipioId = atendimentoIdentificaConsumidor.MunicipioId;
            var cep = atendimentoIdentificaConsumidor.Cep;
            // An empty house number is stored as "S/N", both on the customer address and on the
            // identification row.
            var numero = (String.IsNullOrEmpty(atendimentoIdentificaConsumidor.Numero) ? "S/N" : atendimentoIdentificaConsumidor.Numero);
            var complemento = atendimentoIdentificaConsumidor.Complemento;

            // Only delivery requests must carry name, street, neighbourhood, municipality and CEP.
            // Other request kinds continue with these fields empty.
            if (atendimentoIdentificaConsumidor is AtendimentoIdentificaConsumidorDelivery)
            {
                if (String.IsNullOrEmpty(nomeRazao))
                {
                    throw new InvalidOperationException($"O Nome do cliente não pode ser vázio.");
                }
                if (String.IsNullOrEmpty(endereco))
                {
                    throw new InvalidOperationException($"O Endereço do cliente não pode ser vázio.");
                }
                if (String.IsNullOrEmpty(bairro))
                {
                    throw new InvalidOperationException($"O Bairro do cliente não pode ser vázio.");
                }
                if (!municipioId.HasValue)
                {
                    throw new InvalidOperationException($"O Município do cliente não pode ser vázio.");
                }
                if (String.IsNullOrEmpty(cep))
                {
                    throw new InvalidOperationException($"O CEP do endereço do cliente não pode ser vázio.");
                }
            }

            var rgIe = atendimentoIdentificaConsumidor.RgIe;
            // An empty RG/IE is stored as "." rather than left blank.
            if (String.IsNullOrEmpty(rgIe))
            {
                rgIe = ".";
            }

            // An existing customer gets its identity fields overwritten with the request values,
            // even empty ones. The Save writes only the listed properties, so other columns stay
            // as they are.
            if (clienteSafe != null)
            {
                clienteSafe.NomeRazao = nomeRazao;
                clienteSafe.CpfCnpj = cpfCnpj;
                clienteSafe.RgIe = rgIe;
                clienteSafe.InscricaoProdutor = inscricaoProdutor;
                clienteSafe.Usuario = usuario;
                clienteSafe.DataAlteracao = DateTime.Now;

                // FormatValues runs on the same properties that the following Save writes.
                clienteSafe.FormatValues(
                    (ClienteSafeVO e) => e.NomeRazao,
                    (ClienteSafeVO e) => e.CpfCnpj,
                    (ClienteSafeVO e) => e.RgIe,
                    (ClienteSafeVO e) => e.InscricaoProdutor,
                    (ClienteSafeVO e) => e.Usuario
                );

                em.Save(clienteSafe,
                    () => clienteSafe.NomeRazao,
                    () => clienteSafe.CpfCnpj,
                    () => clienteSafe.RgIe,
                    () => clienteSafe.InscricaoProdutor,
                    () => clienteSafe.Usuario,
                    () => clienteSafe.DataAlteracao
                );
            }
            else
            {
                clienteSafe = new ClienteSafeVO();
                clienteSafe.NomeRazao = nomeRazao;
                clienteSafe.CpfCnpj = cpfCnpj;
                clienteSafe.RgIe = rgIe;
                clienteSafe.InscricaoProdutor = inscricaoProdutor;
                clienteSafe.Usuario = usuario;
                clienteSafe.DataCad = DateTime.Now;
                // The length is checked on the request string before FormatValues runs: exactly 14
                // characters gives "Jurídica", any other length gives "Física".
                clienteSafe.TipoPessoa = cpfCnpj.Length == 14 ? "Jurídica" : "Física";
                // A customer created here is saved with Bloqueado set to true.
                clienteSafe.Bloqueado = true;

                clienteSafe.FormatValues(
                    (ClienteSafeVO e) => e.NomeRazao,
                    (ClienteSafeVO e) => e.CpfCnpj,
                    (ClienteSafeVO e) => e.RgIe,
                    (ClienteSafeVO e) => e.InscricaoProdutor,
                    (ClienteSafeVO e) => e.Usuario
                );

                em.Save(clienteSafe,
                    () => clienteSafe.NomeRazao,
                    () => clienteSafe.CpfCnpj,
                    () => clienteSafe.RgIe,
                    () => clienteSafe.InscricaoProdutor,
                    () => clienteSafe.Usuario,
                    () => clienteSafe.DataCad,
                    () => clienteSafe.TipoPessoa,
                    () => clienteSafe.Bloqueado
                );
            }

            // Only gourmet requests touch customer photos. A non-null image is stored, and a null
            // image removes the customer's photos.
            if (atendimentoIdentificaConsumidor is AtendimentoIdentificaConsumidorGourmet)
            {
                var clienteFoto = new PdvClientesFotoVO();
                var foto = atendimentoIdentificaConsumidor.Imagem;

                if (foto != null)
                {
                    // The image arrives compressed. The checksum is the uppercase MD5 of the
                    // decompressed bytes and is compared with the latest stored photo.
                    var bytes = CompressUtils.UnZipToBytes(foto);
                    var checksum = EncryptUtils.EncryptMd5(bytes).ToUpper();
                    var numeroFoto = 1;

                    // Fetches at most one row, the customer's photo with the highest NumeroFoto.
                    var cmd = QueryCommand.Of(em, clienteFoto)
                        .Select(() => clienteFoto.Checksum,
                            () => clienteFoto.NumeroFoto)
                        .Where(DetachedCriteria.New(() => clienteFoto.Cliente == clienteSafe.Id))
                        .OrderBy(OrderByDesc.New(() => clienteFoto.NumeroFoto))
                        .Max(1);

                    clienteFoto = cmd.ToArray<PdvClientesFotoVO>().FirstOrDefault();

                    // There are three outcomes. With no stored photo, a fresh entity is saved as
                    // number 1. With a different checksum, a new number one above the latest is
                    // used (latest 3 gives 4). With the same checksum, the latest row keeps its
                    // number and is saved again.
                    if (clienteFoto == null)
                    {
                        clienteFoto = new PdvClientesFotoVO();
                    }
                    else if (clienteFoto.Checksum != checksum)
                    {
                        numeroFoto = clienteFoto.NumeroFoto + 1;

                        // The fetched entity is marked unloaded and its id is cleared before it is
                        // reused for the next photo number, so the previous number stays
                        // untouched.
                        clienteFoto.MakeUnloaded();
                        clienteFoto.SetEntityId(null);
                    }
                    else
                    {
                        numeroFoto = clienteFoto.NumeroFoto;
                    }

                    clienteFoto.Cliente = clienteSafe.Id.Value;
                    clienteFoto.Foto = bytes;
                    clienteFoto.Checksum = checksum;
                    clienteFoto.Stream = true;
                    clienteFoto.NumeroFoto = numeroFoto;

                    em.Save(clienteFoto);
                }
                else
                {
                    // Deletes every photo row whose Cliente equals this customer's id.
                    em.Delete(clienteFoto, DetachedCriteria.New(() => clienteFoto.Cliente == clienteSafe.Id));
                }
            }

            var email = atendimentoIdentificaConsumidor.Email;
            // The phone is formatted only when present, and the null-conditional keeps a missing
            // phone null.
            var fone = atendimentoIdentificaConsumidor.Fone?.FormatPhone();

            MunicipioVO municipio = null;
            if (municipioId.HasValue)
            {
                // The municipality is looked up whenever an id is given, for any request kind. It
                // feeds both the customer address and the identification row.
                municipio = GetMunicipio(em, municipioId.Value);
            }

            // The address is rewritten only when a street is supplied, otherwise the stored
            // address is kept. If the municipality id is missing or not found, Municipio, UF and
            // IBGECidade are written as null.
            if (!String.IsNullOrEmpty(endereco))
            {
                clienteSafe.Endereco = endereco;
                clienteSafe.Numero = numero;
                clienteSafe.Bairro = bairro;
                clienteSafe.Perimetro = complemento;
                clienteSafe.Cep = cep;

                clienteSafe.Municipio = municipio?.Descricao;
                clienteSafe.UF = municipio?.Uf;
                clienteSafe.IBGECidade = municipio?.Ibge;

                clienteSafe.FormatValues(
                    (ClienteSafeVO e) => e.Endereco,
                    (ClienteSafeVO e) => e.Numero,
                    (ClienteSafeVO e) => e.Bairro,
                    (ClienteSafeVO e) => e.Perimetro,
                    (ClienteSafeVO e) => e.Cep,
                    (ClienteSafeVO e) => e.Municipio,
                    (ClienteSafeVO e) => e.UF
                );

                em.Save(clienteSafe,
                    () => clienteSafe.Endereco,
                    () => clienteSafe.Numero,
                    () => clienteSafe.Bairro,
                    () => clienteSafe.Perimetro,
                    () => clienteSafe.Cep,
                    () => clienteSafe.Municipio,
                    () => clienteSafe.UF,
                    () => clienteSafe.IBGECidade
                );
            }

            // A non-empty e-mail is always saved. An empty one clears the stored value only for
            // gourmet requests and leaves it unchanged for the other kinds.
            if (!String.IsNullOrEmpty(email))
            {
                clienteSafe.Email = email;
                clienteSafe.FormatValues(
                    (ClienteSafeVO e) => e.Email
                );

                em.Save(clienteSafe,
                    () => clienteSafe.Email
                );
            }
            else if (atendimentoIdentificaConsumidor is AtendimentoIdentificaConsumidorGourmet)
            {
                clienteSafe.Email = string.Empty;
                em.Save(clienteSafe,
                    () => clienteSafe.Email
                );
            }

            // Same rule as the e-mail: gourmet requests clear a missing phone, and the other kinds
            // keep the stored one.
            if (!String.IsNullOrEmpty(fone))
            {
                clienteSafe.Fone = fone;
                clienteSafe.FormatValues(
                    (ClienteSafeVO e) => e.Fone
                );

                em.Save(clienteSafe,
                    () => clienteSafe.Fone
                );
            }
            else if (atendimentoIdentificaConsumidor is AtendimentoIdentificaConsumidorGourmet)
            {
                clienteSafe.Fone = string.Empty;
                em.Save(clienteSafe,
                    () => clienteSafe.Fone
                );
            }

            var identificaConsumidorSafe = new VendaEcfVO();
            // Existing identification rows for this sale are deleted first, so the sale ends the
            // call with just the row written next.
            em.Delete(identificaConsumidorSafe, DetachedCriteria.New(() => identificaConsumidorSafe.Venda == vendaSafe.Id));

            // Passes the request values rather than the customer's formatted ones, apart from
            // "S/N" for the number and the formatted phone.
            GerarVendaIdentificacaoConsumidor(em, vendaSafe, nomeRazao, cpfCnpj, endereco, numero, bairro, cep, fone, email, complemento, municipio);

            return clienteSafe;
        }

        /// <summary>
        /// Overload for callers without a complement, which forwards null for it.
        /// </summary>
        private static void GerarVendaIdentificacaoConsumidor(IEntityManager em, PdvVendaVO vendaSafe, string nomeRazao, string cpfCnpj, string endereco, string numero, string bairro, string cep, string fone, string email, MunicipioVO municipio)
        {
            GerarVendaIdentificacaoConsumidor(em, vendaSafe, nomeRazao, cpfCnpj, endereco, numero, bairro, cep, fone, email, null, municipio);
        }

        private static void GerarVendaIdentificacaoConsumidor(IEntityManager em, PdvVendaVO vendaSafe, string nomeRazao, string cpfCnpj, string endereco, string numero, string bairro, string cep, string fone, string email, string complemento, MunicipioVO municipio)
        {
            // vendaSafe.Id must have a value. IBGECidade here takes the municipality's Id, while
            // the customer record takes its Ibge field.
            var identificaConsumidorSafe = new VendaEcfVO
            {
                Venda = vendaSafe.Id.Value,
                NomeRazao = nomeRazao,
                CpfCnpj = cpfCnpj,
                Endereco = endereco,
                Numero = numero,
                Bairro = bairro,
                Perimetro = complemento,
                CEP = cep,
                Fone = fone,
                Email = email,
                IBGECidade = municipio?.Id,
                UF = municipio?.Uf,
            };

            // The whole entity is formatted and saved, not a field list as with the customer.
            identificaConsumidorSafe.FormatAllValues();
            em.Save(identificaConsumidorSafe);
        }

        /// <summary>
        /// Returns the open table-service record for a comanda together with an open sale, creating
        /// whichever is missing. The caller may pass the fields to load; by default these are the
        /// record id and the sale's id, customer and observations.
        /// </summary>
        public static AtendimentoMesaVO GetOrNewVendaComAtendimentoMesa(IEntityManager em, MesaVO comanda, PdvVendedorVO vendedor, string usuario, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressions = null)
        {
            var atendimentoMesa = new AtendimentoMesaVO();

            expressions = expressions ?? ExpressionList.New(
                () => atendimentoMesa.Id,
                () => atendimentoMesa.Venda.Id,
                () => atendimentoMesa.Venda.Cliente,
                () => atendimentoMesa.Venda.Observacoes
            );

            // The match requires both the service record and its sale to be open, and the record
            // to be for this comanda.
            atendimentoMesa = atendimentoMesa.GetEntityByCriteria(em, expressions, DetachedCriteria.New(
                () => atendimentoMesa.Fechada == false,
                () => atendimentoMesa.Venda.Fechada == false,
                () => atendimentoMesa.Mesa.Id == comanda.Id
            ));

            // Reuses the found record only when it carries a sale.
            if (atendimentoMesa?.Venda != null)
            {
                return atendimentoMesa;
            }

            // A new sale starts on the default consumer and the given seller.
            var clienteConsumidorId = GetClienteConsumidorId(em);
            var venda = GerarNovaVenda(em, clienteConsumidorId, vendedor.Id.Value, usuario, null, null);

            // With no record, a new one is created around the new sale. A record found without a
            // sale gets the new sale attached, and only that link is saved.
            if (atendimentoMesa == null)
            {
                atendimentoMesa = GerarNovoAtendimentoMesa(em, comanda, vendedor, venda);
            }
            else
            {
                atendimentoMesa.Venda = venda;
                em.Save(atendimentoMesa, () => atendimentoMesa.Venda);
            }

            return atendimentoMesa;
        }

        /// <summary>
        /// Returns the customer id the sale should carry. Missing, unloaded or invalid CPF/CNPJ
        /// data yields the default consumer. Full delivery data with the register flag yields a
        /// registered or updated customer. Every other case writes only the identification row and
        /// still returns the default consumer.
        /// </summary>
        public static double GetClienteIdentificacao(IEntityManager em, PdvVendaVO vendaSafe, PelnoDex.PDV.Domain.Entities.Operacao.Venda.VendaIdentificaConsumidorVO identificaConsumidorPdv, string usuario)
        {
            VendaEcfVO identificaConsumidorSafe;

            if (identificaConsumidorPdv == null || !identificaConsumidorPdv.IsLoaded || !ValidatorHelper.ValidarCnpjCpf(identificaConsumidorPdv.CpfCnpj))
            {
                return GetClienteConsumidorId(em);
            }

            // Counts as delivery data only when document, name, street, CEP and neighbourhood are
            // non-empty and the municipality id is non-zero.
            var identificarClienteDelivery = !String.IsNullOrEmpty(identificaConsumidorPdv.CpfCnpj)
                && !String.IsNullOrEmpty(identificaConsumidorPdv.NomeRazao)
                && !String.IsNullOrEmpty(identificaConsumidorPdv.Endereco)
                && !String.IsNullOrEmpty(identificaConsumidorPdv.Cep)
                && !String.IsNullOrEmpty(identificaConsumidorPdv.Bairro)
                && identificaConsumidorPdv.MunicipioId.GetValueOrDefault() != 0;

            var identificarClienteNFCe = (identificarClienteDelivery || !String.IsNullOrEmpty(identificaConsumidorPdv.CpfCnpj));

            if (!identificarClienteNFCe)
            {
                return GetClienteConsumidorId(em);
            }
            else if (identificarClienteDelivery && identificaConsumidorPdv.IsCadastrarAtualizarCliente)
            {
                var atendimentoIdentificaConsumidor = new AtendimentoIdentificaConsumidor
                {
                    ClienteId = identificaConsumidorPdv.ClienteId,
                    CpfCnpj = identificaConsumidorPdv.CpfCnpj,
                    NomeRazao = identificaConsumidorPdv.NomeRazao,
                    RgIe = identificaConsumidorPdv.RgIe,
                    IeProdutor = identificaConsumidorPdv.IeProdutor,
                    Endereco = identificaConsumidorPdv.Endereco,
                    Cep = identificaConsumidorPdv.Cep,
                    Numero = identificaConsumidorPdv.Numero,
                    Bairro = identificaConsumidorPdv.Bairro,
                    MunicipioId = identificaConsumidorPdv.MunicipioId,
                    Email = identificaConsumidorPdv.Email,
                    Fone = identificaConsumidorPdv.Fone,
                };

                var clienteSafe = CadastrarClienteSeNaoExistir(em, vendaSafe, atendimentoIdentificaConsumidor, usuario);

                if (clienteSafe == null)
                {
                    return GetClienteConsumidorId(em);
                }

                return clienteSafe.Id.Value;
            }

            // The municipality is loaded only for a positive id. Otherwise the identification row
            // gets null UF and IBGECidade.
            var municipio = identificaConsumidorPdv.MunicipioId > 0 ? GetMunicipio(em, identificaConsumidorPdv.MunicipioId.Value) : null;
            // Without delivery data and without a name, the default consumer's name is used, or
            // "Cliente Consumidor" if that customer is not found. The passed object itself is
            // modified.
            if (!identificarClienteDelivery && String.IsNullOrEmpty(identificaConsumidorPdv.NomeRazao))
            {
                var cliente = GetClienteConsumidor(em, null);
                identificaConsumidorPdv.NomeRazao = cliente?.NomeRazao ?? "Cliente Consumidor";
            }

            identificaConsumidorSafe = new VendaEcfVO();
            // Replaces any earlier identification rows of this sale, the same as in
            // CadastrarClienteSeNaoExistir.
            em.Delete(identificaConsumidorSafe, DetachedCriteria.New(() => identificaConsumidorSafe.Venda == vendaSafe.Id));

            GerarVendaIdentificacaoConsumidor(em, vendaSafe, identificaConsumidorPdv.NomeRazao, identificaConsumidorPdv.CpfCnpj, identificaConsumidorPdv.Endereco, identificaConsumidorPdv.Numero, identificaConsumidorPdv.Bairro, identificaConsumidorPdv.Cep, identificaConsumidorPdv.Fone, identificaConsumidorPdv.Email, municipio);

            // The sale stays on the default consumer here, and the consumer is identified only by
            // the row just written.
            return GetClienteConsumidorId(em);
        }

        /// <summary>
        /// Table-service entry: opens or reuses the comanda's sale, then resolves and registers the
        /// customer with the operator's name as the user. It then saves the customer and
        /// observations onto the sale.
        /// </summary>
        public static PdvVendaVO IdentificarConsumidorAtendimento(IEntityManager em, double vendedorId, double operadorId, MesaVO comanda, AtendimentoIdentificaConsumidor atendimentoIdentificaConsumidor)
        {
            // The seller entity is built from the id alone, and only its Id is read further down.
            var vendedor = EntityUtils.NewLoaded<PdvVendedorVO>(vendedorId);
            var operadorNome = GetUsuarioNome(em, operadorId);

            var atendimento = GetOrNewVendaComAtendimentoMesa(em, comanda, vendedor, operadorNome);
            var vendaSafe = atendimento.Venda;

            var clienteSafe = CadastrarClienteSeNaoExistir(em, vendaSafe, atendimentoIdentificaConsumidor, operadorNome);

            //Observacao Delivery no atendimento ChamadaDelivery.
            if (atendimentoIdentificaConsumidor is AtendimentoIdentificaConsumidorDelivery delivery)
            {
                // Only delivery requests replace the observations. Other kinds save back the value
                // loaded with the sale.
                vendaSafe.Observacoes = delivery.Observacao;
            }

            // clienteSafe always has an id at this point, because CadastrarClienteSeNaoExistir
            // saved it or loaded it by id.
            vendaSafe.Cliente = clienteSafe.Id.Value;
            em.Save(vendaSafe, () => vendaSafe.Cliente, () => vendaSafe.Observacoes);

            return vendaSafe;
        }
    }
}
