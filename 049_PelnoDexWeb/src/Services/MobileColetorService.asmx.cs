/*
 * Serves SOAP web methods for a mobile stock-count collector: it looks up users, companies, open
 * stock counts and product packagings, and it stores counted items sent from the device. Each
 * method starts from a fresh WsResult, checks the SOAP credential header (all but one method) and,
 * in most methods, whether the company has the collector module. A failure never faults the SOAP
 * call: the exception message goes into Erro. Lookup results are XML-serialized and zipped by
 * Compress. Uploads arrive either as zipped XML, which Deserialize reads, or as a plain text file
 * of barcodes, which is parsed into a barcode-to-quantity dictionary. Both upload paths run in one
 * entity-manager transaction and, for each item, add the package count times the units per package
 * to the stored counted stock, save the item and write one log row.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using Veltatec.Mobile.Coletor.Domain.Entities;
using Veltatec.Mobile.Web.Generic;
using Veltatec.Serialization;
using Veltatec.Serialization.Serializers;
using Veltatec.Web.Services.Lib;
using PelnoDex.Business.Operacoes.Estoque;
using PelnoDex.Business.Sistema;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Estoque;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Sistema.Usuario;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.IO;
using EstoqueBalancoItemVW = Veltatec.Mobile.Coletor.Domain.Entities.EstoqueBalancoItemVW;
using EstoqueBalancoItemVO = PelnoDex.Domain.Entities.Cadastro.Estoque.EstoqueBalancoItemVO;

namespace PelnoDex.Web.Services
{
    /// <summary>
    /// Web service responsável pela comunicação e troca de informaçãoes com o sistema PAJÉ.NET
    /// </summary>
    [WebService(Namespace = "http://coletor.example/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.Web.Script.Services.ScriptService()]
    public class MobileColetorService : GenericServices
    {
        #region Constants : Constantes da classe MobileColetorService

        /// <summary>
        /// Shared error text that is thrown whenever the company lacks the stock-count module; each
        /// method's catch copies it into WsResult.Erro.
        /// </summary>
        public const string DONT_HAS_MODULO_BALANCO = "O módulo de balanço não está ativo.";

        #endregion

        /// <summary>
        /// Every web method starts from the object returned here, which is a new empty WsResult, so
        /// no result state is shared between calls.
        /// </summary>
        private WsResult GetExporter()
        {
            var result = new WsResult();

            return result;
        }

        /// <summary>
        /// Obtém as informações de um usuário no PAJÉ.NET
        /// </summary>
        /// <param name="login">Login do usuário no PAJÉ.NET</param>
        /// <returns>WsResult com as informações do usuário.</returns>
        [SoapHeader("UserCredentialsSoapHeader")]
        [WebMethod]
        public WsResult GetUsuario(String login)
        {
            var wsResult = GetExporter();

            try
            {
                // Authentication runs before anything else; a failed check throws, and the catch
                // puts the message in Erro while Result stays unset.
                if (!this.IsAuthenticatedSemVendedor())
                    throw new Exception("Houve falha na autenticação do uso do serviço web");

                // Only the id from the header is set on this company object, and the module check
                // receives that id-only instance.
                var empresa = new EmpresaVO();
                empresa.SetEntityId(this.UserCredentialsSoapHeader.Empresa);

                if (!ModuloBusiness.HasModulo(empresa, ModuloBusiness.MODULO_COLETOR_BALANCO))
                    throw new Exception(DONT_HAS_MODULO_BALANCO);

                var usuario = new UsuarioVO();
                // Projects just the four listed columns of the user whose login matches and whose
                // default company is the header's company. If nothing matches and null comes back,
                // reading usuario.Id in the next query throws, and the catch reports that in Erro.
                usuario = usuario.GetEntityByCriteria
                    (
                        //Propriedades do usuario que deseja no objeto retonado
                        ExpressionList.New
                        (
                            () => usuario.Id,
                            () => usuario.Nome,
                            () => usuario.Login,
                            () => usuario.Senha
                        ),
                        DetachedCriteria.New
                        (
                            () => usuario.Login == login,
                            //garantindo que pegará o usuário de acordo com a empresa. Caso o usuário tenha mais de 1 login, precisa verificar a empresa padrão
                            () => usuario.EmpresaPadrao.Id == UserCredentialsSoapHeader.Empresa
                        )
                    );

                var usuarioAcessoEstoqueBalanco = new UsuarioAcessoMenuVO();
                // A user passes only if a menu-access row links them to the stock-count menu; only
                // the menu id is projected, since the check needs nothing but the row's existence.
                usuarioAcessoEstoqueBalanco = usuarioAcessoEstoqueBalanco.GetEntityByCriteria
                    (
                        //Propriedades do usuario que deseja no objeto retonado
                        ExpressionList.New
                        (
                            () => usuarioAcessoEstoqueBalanco.Menu.Id
                        ),
                        DetachedCriteria.New
                        (
                            () => usuarioAcessoEstoqueBalanco.Menu.Id == ((double)MenuBusiness.MenuId.EstoqueBalanco),
                            () => usuarioAcessoEstoqueBalanco.Usuario.Id == usuario.Id
                        )
                    );

                // Extra is set before the throw and the catch writes only Erro, so a denied user
                // gets both the readable Extra text and the Erro message.
                if (usuarioAcessoEstoqueBalanco == null)
                {
                    wsResult.Extra = "Usuário sem permissão de acesso.";
                    throw new Exception("Usuário sem permissão para acessar estoque");
                }

                // Result carries the user entity with its four projected fields, XML-serialized
                // and zipped by Compress.
                wsResult.Result = this.Compress<UsuarioVO>(usuario);
            }
            catch (Exception e)
            {
                // Every exception ends here, from authentication through serialization, so callers
                // must inspect Erro rather than expect a SOAP fault.
                wsResult.Erro = e.Message;
            }


            return wsResult;
        }

        /// <summary>
        /// Obtém as informações de uma empresa no Gestor
        /// </summary>
        /// <param name="empresaId">Código da empresa no Gestor</param>
        /// <returns>WsResult com as informações da empresa.</returns>
        [SoapHeader("UserCredentialsSoapHeader")]
        [WebMethod]            
        public WsResult GetEmpresa(Double empresaId)
        {
            var wsResult = GetExporter();

            try
            {
                if (!this.IsAuthenticatedSemVendedor())
                    throw new Exception("Houve falha na autenticação do uso do serviço web");

                var empresa = new EmpresaVO();

                // Filters by the requested empresaId, not by the header's company, and projects
                // only the id and the name reached through PessoaJuridica.Pessoa.
                empresa = empresa.GetEntityByCriteria
                    (
                        //Propriedades da empresa que deseja no objeto retonado
                        ExpressionList.New
                        (
                            () => empresa.Id,
                            () => empresa.PessoaJuridica.Pessoa.NomeRazao
                        ),
                        DetachedCriteria.New
                        (
                            () => empresa.Id == empresaId
                        )
                    );

                // An unknown company is reported with its id, e.g. empresaId 7 gives an Erro text
                // containing [7].
                if (empresa == null)
                    throw new Exception(String.Format("Empresa [{0}] não encontrada.", empresaId));

                // The module check uses the company just loaded, so the requested company, not the
                // header's, must own the module named by this literal.
                if (!ModuloBusiness.HasModulo(empresa, "Balanco"))
                    throw new Exception(DONT_HAS_MODULO_BALANCO);

                // Result is the zipped XML of the two loaded fields.
                wsResult.Result = this.Compress<EmpresaVO>(empresa);
            }
            catch (Exception e)
            {
                wsResult.Erro = e.Message;
            }


            return wsResult;
        }

        /// <summary>
        /// Obtém todos os balanço onde <see cref="StatusBalanco"/> se encontra no estado Aberto
        /// </summary>
        /// <returns>WsResult com os balanços abertos.</returns>
        [SoapHeader("UserCredentialsSoapHeader")]
        [WebMethod]
        public WsResult GetBalancos()
        {
            var wsResult = GetExporter();

            try
            {
                if (!this.IsAuthenticatedSemVendedor())
                    throw new Exception("Houve falha na autenticação do uso do serviço web");

                // This blank instance only anchors the lambda expressions that QueryCommand turns
                // into columns and filters.
                var estoqueBalanco = new EstoqueBalancoVO();

                IList<EstoqueBalancoVO> listaEstoqueBalanco;
                // The entity manager lives only for this call, and the list is serialized inside
                // the using block while the manager is still open.
                using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    // Selects id, date and state of the stock counts that belong to the header's
                    // company and are in the Aberto state.
                    var query = QueryCommand.Of(em, estoqueBalanco)
                    .Select
                    (
                        () => estoqueBalanco.Id,
                        () => estoqueBalanco.Data,
                        () => estoqueBalanco.Estado
                    )
                    .Where
                    (
                        DetachedCriteria.New
                        (
                            () => estoqueBalanco.Empresa.Id == this.UserCredentialsSoapHeader.Empresa,
                            //Precisa ser sempre aberto
                            () => estoqueBalanco.Estado == PelnoDex.Domain.Enums.Estoque.EstoqueBalancoEstadoEnum.Aberto
                        )
                    );

                    // Every open count is returned, however many there are;
                    // GetCodigoBalancoAberto, by contrast, requires exactly one.
                    listaEstoqueBalanco = query.ToList<EstoqueBalancoVO>();
                    wsResult.Result = this.Compress<IList<EstoqueBalancoVO>>(listaEstoqueBalanco);
                }
            }
            catch (Exception e)
            {
                wsResult.Erro = e.Message;
            }


            return wsResult;
        }    
        
        /// <summary>
        /// Obtém os produtos embalagens de acordo com o código de barras intergado informado
        /// </summary>
        /// <param name="ean">Código de barras intergado a ser localizado</param>
        /// <returns>WsResult com as informações do produto embalagem.</returns>
        [SoapHeader("UserCredentialsSoapHeader")]
        [WebMethod]
        public WsResult GetProdutoEmbalagemPorEAN(string ean)
        {
            var wsResult = GetExporter();

            try
            {
                if (!this.IsAuthenticatedSemVendedor())
                    throw new Exception("Houve falha na autenticação do uso do serviço web");

                var produtoEmbalagemVO = new ProdutoEmbalagemVO();

                ProdutoEmbalagemVO produtoEmbalagem;
                using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    // Matches the barcode exactly, with no company filter, and projects id,
                    // description, barcode and units per package.
                    var query = QueryCommand.Of(em, produtoEmbalagemVO)
                    .Select
                    (
                        () => produtoEmbalagemVO.Id,
                        () => produtoEmbalagemVO.Descricao,
                        () => produtoEmbalagemVO.Ean,
                        () => produtoEmbalagemVO.QtdeEmbalagem
                    )
                    .Where
                    (
                        DetachedCriteria.New
                        (
                            () => produtoEmbalagemVO.Ean == ean
                        )
                    );

                    // When several packagings share the barcode, only the first row returned is
                    // used; when none match, null is what goes to Compress.
                    produtoEmbalagem = query.ToList<ProdutoEmbalagemVO>().FirstOrDefault();
                    //result
                    wsResult.Result = this.Compress<ProdutoEmbalagemVO>(produtoEmbalagem);
                }
            }
            catch (Exception e)
            {
                wsResult.Erro = e.Message;
            }


            return wsResult;
        } 

        /// <summary>
        /// Obtém todos os produtos embalagens de acordo com o parametro de pesquisa informado.
        /// </summary>
        /// <param name="parametroPesquisa">Parâmetro de pesquisa. Podendo estar zero ou mais despontuado</param>
        /// <returns>WsResult com as informações dos produtos embalagens.</returns>
        [SoapHeader("UserCredentialsSoapHeader")]
        [WebMethod]
        public WsResult GetProdutoEmbalagens(string parametroPesquisa)
        {
            var wsResult = GetExporter();
            try
            {
                if (!this.IsAuthenticatedSemVendedor())
                    throw new Exception("Houve falha na autenticação do uso do serviço web");

                var produtoEmbalagemVO = new ProdutoEmbalagemVO();

                IList<ProdutoEmbalagemVO> listaProdutoEmbalagem;
                using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    // Also projects the tax unit abbreviation and the section description, both
                    // reached through Produto, and caps the result at 100 rows.
                    var query = QueryCommand.Of(em, produtoEmbalagemVO)
                    .Select
                    (
                        () => produtoEmbalagemVO.Id,
                        () => produtoEmbalagemVO.Descricao,
                        () => produtoEmbalagemVO.Ean,
                        () => produtoEmbalagemVO.Produto.UnidadeTributavel.Sigla,
                        () => produtoEmbalagemVO.Produto.Secao.Descricao
                    )
                    .Max(100);

                    // Inactive products are always excluded, including when no search text is
                    // given.
                    var queryWhere = DetachedCriteria.New
                    (                     
                        () => produtoEmbalagemVO.Produto.Ativo
                    );

                    // With empty search text, no further filter is added and the query returns up
                    // to 100 active packagings.
                    if (!StringUtils.IsEmpty(parametroPesquisa))
                    {
                        double doubleSearchValue = 0;
                        // The alternatives collected here are OR-ed with each other by
                        // AndDisjunction and then AND-ed with the active filter, so a packaging
                        // matches if any single alternative holds.
                        List<System.Linq.Expressions.Expression<Func<Boolean>>> cascadeCriteria = new List<System.Linq.Expressions.Expression<Func<bool>>>();
                        // Description and barcode both match the text anywhere inside them, e.g.
                        // the text 789 finds every barcode that contains 789.
                        cascadeCriteria.Add(() => produtoEmbalagemVO.Descricao.IsLike(parametroPesquisa, MatchMode.Anywhere));
                        cascadeCriteria.Add(() => produtoEmbalagemVO.Ean.IsLike(parametroPesquisa, MatchMode.Anywhere));

                        // Only text that parses as a number adds the id alternative: 123 also
                        // matches packaging id 123, while cola adds nothing. TryParse uses the
                        // current culture.
                        if (Double.TryParse(parametroPesquisa, out doubleSearchValue))
                            cascadeCriteria.Add(() => produtoEmbalagemVO.Id == doubleSearchValue);

                        queryWhere.AndDisjunction(cascadeCriteria.ToArray());
                    }
                    query = query.Where(queryWhere);

                    listaProdutoEmbalagem = query.ToList<ProdutoEmbalagemVO>();

                    wsResult.Result = this.Compress<IList<ProdutoEmbalagemVO>>(listaProdutoEmbalagem);
                    // Count reports the list size, which never exceeds 100 because of Max.
                    wsResult.Count = listaProdutoEmbalagem.Count;
                }
            }
            catch (Exception e)
            {
                wsResult.Erro = e.Message;
            }
            return wsResult;
        }

        /// <summary>
        /// Grava no Gestor todos os itens de balanço enviados pelo dispositivo móvel.
        /// </summary>
        /// <param name="listaItensBalancoZip">Lista de itens a serem gravados, compactada</param>
        /// <returns>WsResult</returns>
        [SoapHeader("UserCredentialsSoapHeader")]
        [WebMethod]
        public WsResult GravarDadosBalanco(Byte[] listaItensBalancoZip)
        {
            var wsResult = GetExporter();

            try
            {
                if (!this.IsAuthenticatedSemVendedor())
                    throw new Exception("Houve falha na autenticação do uso do serviço web");

                // The module check uses the header's company; this variable is overwritten later,
                // for each item, with that item's own company.
                var empresa = EntityUtils.NewLoaded<EmpresaVO>(this.UserCredentialsSoapHeader.Empresa);
                if (!ModuloBusiness.HasModulo(empresa, "Balanco"))
                    throw new Exception(DONT_HAS_MODULO_BALANCO);

                // The payload is a zipped string; Deserialize reads it as an XML list of item
                // views, reversing what Compress does.
                String dados = Veltatec.Base.Utils.CompressUtils.UnZip(listaItensBalancoZip);

                IList<EstoqueBalancoItemVW> listaItensBalanco = Deserialize<IList<EstoqueBalancoItemVW>>(dados);

                using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    // All items share one transaction. CommitTransaction is reached only after the
                    // loop ends, so an exception on any item skips the commit for every item.
                    em.BeginTransaction();

                    var estoqueBalancoVO = new EstoqueBalancoVO();
                    // The stock count is taken from the first item alone, so index 0 must exist.
                    // That count must also belong to the header's company, because both id and
                    // company are filtered.
                    var estoqueBalanco = EntityUtils.GetEntityByCriteria<EstoqueBalancoVO>
                    (
                        em,
                        estoqueBalancoVO,
                        ExpressionList.New(
                            () => estoqueBalancoVO.Id,
                            () => estoqueBalancoVO.Empresa.Id,
                            () => estoqueBalancoVO.Data
                        ),
                        DetachedCriteria.New(
                            //pega o primeiro, pois todos os itens devem ter o mesmo balanco na lista.
                            () => estoqueBalancoVO.Id == listaItensBalanco[0].EstoqueBalanco,
                            () => estoqueBalancoVO.Empresa.Id == this.UserCredentialsSoapHeader.Empresa
                        )
                    );


                    foreach (var item in listaItensBalanco)
                    {
                        //validando os dados do balanço.
                        empresa = EntityUtils.NewLoaded<EmpresaVO>(ConvertibleUtils.ToDouble(item.Empresa));
                        // Company and user come from each item's own fields, converted to double
                        // ids, and are used for the save and the log.
                        var usuario = EntityUtils.NewLoaded<UsuarioVO>(ConvertibleUtils.ToDouble(item.Usuario));

                        var produtoEmbalagemVO = new ProdutoEmbalagemVO();
                        // Looks up the packaging by the item's packaging id to learn its product,
                        // that product's taxable packaging and its units per package.
                        var produtoEmbalagem = EntityUtils.GetEntityByCriteria<ProdutoEmbalagemVO>
                        (
                            em,
                            produtoEmbalagemVO,
                            ExpressionList.New(
                                () => produtoEmbalagemVO.Produto.Id,
                                () => produtoEmbalagemVO.Produto.ProdutoEmbalagemTributavel.Id,
                                () => produtoEmbalagemVO.QtdeEmbalagem
                            ),
                            DetachedCriteria.New(
                                () => produtoEmbalagemVO.Id == item.ProdutoEmbalagem
                            )
                        );


                        var estoqueBalancoItemVO = new EstoqueBalancoItemVO();
                        // Items are keyed by count, company and the product's taxable packaging
                        // rather than the scanned packaging, so a box and a single unit of the
                        // same product land on one item. When no item exists, a fresh unloaded one
                        // takes its place.
                        var estoqueBalancoItem = EntityUtils.GetEntityByCriteria<EstoqueBalancoItemVO>
                        (
                            em,
                            estoqueBalancoItemVO,
                            ExpressionList.New(
                                () => estoqueBalancoItemVO.ProdutoEmbalagem.Id,
                                () => estoqueBalancoItemVO.EstoqueContabilizado
                            ),
                            DetachedCriteria.New(
                                () => estoqueBalancoItemVO.EstoqueBalanco.Id == estoqueBalanco.Id,
                                () => estoqueBalancoItemVO.EstoqueBalanco.Empresa.Id == estoqueBalanco.Empresa.Id,
                                () => estoqueBalancoItemVO.ProdutoEmbalagem.Id == produtoEmbalagem.Produto.ProdutoEmbalagemTributavel.Id
                        )) ?? new EstoqueBalancoItemVO();

                        //obterndo informações para a troca de informaçãoes de balanço
                        var query = String.Format(EstoqueBusiness.QueryEstoque, estoqueBalanco.Data.FormatDate("yyyy.MM.dd") , " AND P.cProduto = " + produtoEmbalagem.Produto.Id);
                        // The stock query fills a two-placeholder format string with the count
                        // date, as yyyy.MM.dd, and a product filter. Only its first row is read,
                        // so the query must return at least one row.
                        var tableEstoque = em.GetDataTable(query);
                        var rowEstoque = tableEstoque.Rows[0];                        
                        // EstoqueAtual is the system stock for the product at the count date; it
                        // is stored on the item and in the log as the figure to compare against.
                        int estoqueAtual = ConvertibleUtils.ToInteger(rowEstoque["EstoqueAtual"]);                        
                        // Converts packages to units, e.g. EstoqueNaoEnviado 3 on a packaging with
                        // QtdeEmbalagem 12 gives estoqueEnviado 36.
                        var estoqueEnviado = item.EstoqueNaoEnviado * produtoEmbalagem.QtdeEmbalagem;                                                                           
                        var isReenvio = false;  

                        estoqueBalancoItem.EstoqueBalanco = estoqueBalanco;
                        estoqueBalancoItem.DataHora = DateTime.Now;
                        estoqueBalancoItem.EstoqueAtual = estoqueAtual;
                        estoqueBalancoItem.Usuario = usuario;
                        estoqueBalancoItem.ProdutoEmbalagem = produtoEmbalagem.Produto.ProdutoEmbalagemTributavel;
                        // Counted stock accumulates across sends: an existing item holding 10 plus
                        // 36 becomes 46, while a new item adds to its initial value.
                        estoqueBalancoItem.EstoqueContabilizado += estoqueEnviado;

                        // IsLoaded tells an item read from the database from the fresh one made by
                        // the ?? fallback. New items are inserted whole; existing ones update only
                        // the four listed fields and are flagged as a resend.
                        if (!estoqueBalancoItem.IsLoaded)
                        {
                            em.Save(estoqueBalancoItem);
                        }
                        else
                        {
                            isReenvio = true;
                            em.Save(estoqueBalancoItem,
                                () => estoqueBalancoItem.EstoqueContabilizado,
                                () => estoqueBalancoItem.DataHora,
                                () => estoqueBalancoItem.Usuario,
                                () => estoqueBalancoItem.EstoqueAtual
                            );
                        }

                        //fazendo o log
                        GerarLogEstoqueBalancoItem
                        (
                            em,
                            empresa,
                            usuario,
                            estoqueBalanco,
                            produtoEmbalagem,
                            estoqueBalancoItem.DataHora,
                            estoqueAtual,
                            estoqueBalancoItem.EstoqueContabilizado,
                            estoqueEnviado,
                            this.Context.Request.UserHostAddress,
                            isReenvio
                        );
                    }

                    // Reached only when every item and its log row were saved without an
                    // exception.
                    em.CommitTransaction();
                }
            }
            catch (Exception e)
            {
                wsResult.Erro = e.Message;
            }

            return wsResult;
        }

        /// <summary>
        /// Grava o log das operações realizadas no <see cref="EstoqueBalancoItemVO"/> para fins de controle e fiscalização.
        /// </summary>
        /// <param name="em">Instância de <see cref="IEntityManager"/> para acesso ao banco de dados.</param>
        /// <param name="empresa">Empresa de balanço</param>
        /// <param name="usuario">Usuário de balanco</param>
        /// <param name="estoqueBalanco">Balancço ao qual o item se refere.</param>
        /// <param name="produtoEmbalagem">Produto embalagem.</param>
        /// <param name="dataRegistro">Data em que a operação foi realizada</param>
        /// <param name="estoqueAtual">Estoque atual do Gestor no momento da operação</param>
        /// <param name="estoqueContabilizado">Estoque Contabilizado na operação (deverá ser o novo estoque contabilizado)</param>
        /// <param name="estoqueEnviado">Estoque enviado pelo dispositivo móvel</param>
        /// <param name="enderecoIP">IP em que foi realizado a operação</param>
        /// <param name="isReenviado">Informa se é um novo envio para o mesmo item</param>
        private void GerarLogEstoqueBalancoItem(
            IEntityManager em, 
            EmpresaVO empresa, 
            UsuarioVO usuario, 
            EstoqueBalancoVO estoqueBalanco,
            ProdutoEmbalagemVO produtoEmbalagem,
            DateTime dataRegistro,
            decimal estoqueAtual,
            decimal estoqueContabilizado, 
            decimal estoqueEnviado,
            String enderecoIP,
            bool isReenviado)
        {       
            // Writes one log row per saved item through the caller's entity manager, inside the
            // caller's open transaction. estoqueContabilizado is the running total after this send
            // and estoqueEnviado is only this send, e.g. 46 and 36 in the trace above.
            try
            {
                var log = new EstoqueBalancoItemLogVO();            
                log.Empresa = empresa;
                log.Usuario = usuario;
                log.EstoqueBalanco = estoqueBalanco;
                log.ProdutoEmbalagem = produtoEmbalagem;
                log.EstoqueAtual = estoqueAtual;
                log.EstoqueContabilizado = estoqueContabilizado;
                log.EstoqueEnviado = estoqueEnviado;
                log.DataHora = dataRegistro;
                log.EnderecoIP = enderecoIP;
                log.IsReenviado = isReenviado;           
                em.Save(log);              
            }
            catch
            {
                // The bare rethrow passes a failed log save to the caller's catch unchanged, so
                // that item's upload ends before the commit.
                throw;
            }
        }   

        //soh deve ser usado para retornos da busca
        protected Byte[] Compress<T>(T obj)
        {
            //Serializando
            ISerializer serializer = SerializerFactory.CreateSerializer(Veltatec.Serialization.Enums.SerializationType.Xml);
            // Serializes with the XML serializer, casting to ISerializer<string> so that the
            // output is a string, then zips that string into the bytes that go in WsResult.Result.
            return CompressUtils.Zip(((ISerializer<string>)serializer).Serialize<T>(obj));
        }     

        /// <summary>
        /// Reverses the XML step of Compress for incoming data; the caller unzips the bytes before
        /// calling this.
        /// </summary>
        private static T Deserialize<T>(string data)
        {         
            ISerializer serializer = SerializerFactory.CreateSerializer(Veltatec.Serialization.Enums.SerializationType.Xml);                     
            T obj = ((ISerializer<string>)serializer).Deserialize<T>(data);
            return obj;
        }

        /// <summary>
        /// Obtém a senha de um usuário no PAJÉ.NET
        /// </summary>
        /// <param name="usuarioId">Código do usuário no PAJÉ.NET</param>
        /// <returns>WsResult com a senha do usuário.</returns>
        [SoapHeader("UserCredentialsSoapHeader")]
        [WebMethod]
        public WsResult GetUsuarioVW(double usuarioId)
        {
            var wsResult = GetExporter();

            try
            {
                if (!this.IsAuthenticatedSemVendedor())
                    throw new Exception("Houve falha na autenticação do uso do serviço web");

                var empresa = new EmpresaVO();
                // As in GetUsuario, the module check receives a company that carries only the
                // header's id.
                empresa.SetEntityId(this.UserCredentialsSoapHeader.Empresa);

                if (!ModuloBusiness.HasModulo(empresa, ModuloBusiness.MODULO_COLETOR_BALANCO))
                    throw new Exception(DONT_HAS_MODULO_BALANCO);

                var usuario = new UsuarioVW();
                // Here the user is picked by id instead of login, and the company is compared
                // directly with the view's Empresa value.
                usuario = usuario.GetEntityByCriteria
                    (
                        //Propriedades do usuario que deseja no objeto retonado
                        ExpressionList.New
                        (
                            () => usuario.Id,
                            () => usuario.Nome,
                            () => usuario.Login,
                            () => usuario.Senha
                        ),
                        DetachedCriteria.New
                        (
                            () => usuario.Id == usuarioId,
                            //garantindo que pegará o usuário de acordo com a empresa, pois uma empresa diferente pode ter o mesmo id do usuario.
                            () => usuario.Empresa == UserCredentialsSoapHeader.Empresa
                        )
                    );

                var usuarioAcessoEstoqueBalanco = new UsuarioAcessoMenuVO();
                // The same stock-count menu access check as in GetUsuario, keyed on the id of the
                // user just loaded.
                usuarioAcessoEstoqueBalanco = usuarioAcessoEstoqueBalanco.GetEntityByCriteria
                    (
                        //Propriedades do usuario que deseja no objeto retonado
                        ExpressionList.New
                        (
                           () => usuarioAcessoEstoqueBalanco.Menu.Id
                        ),
                        DetachedCriteria.New
                        (
                            () => usuarioAcessoEstoqueBalanco.Menu.Id == ((double)MenuBusiness.MenuId.EstoqueBalanco),
                            () => usuarioAcessoEstoqueBalanco.Usuario.Id == usuario.Id
                        )
                    );

                if (usuarioAcessoEstoqueBalanco == null)
                {
                    wsResult.Extra = "Usuário sem permissão de acesso.";
                    throw new Exception("Usuário sem permissão para acessar estoque");
                }

                // Result is not compressed here; it is the string that EncryptUtils.Decrypt
                // returns for the stored Senha.
                wsResult.Result = EncryptUtils.Decrypt(usuario.Senha);
            }
            catch (Exception e)
            {
                wsResult.Erro = e.Message;
            }


            return wsResult;
        }

        /// <summary>
        /// Obtém os códigos de balanço que estão abertos no Gestor
        /// </summary>
        /// <returns>WsResult com o código do balanco aberto.</returns>
        [SoapHeader("UserCredentialsSoapHeader")]
        [WebMethod]
        public WsResult GetCodigoBalancoAberto()
        {
            var wsResult = GetExporter();

            try
            {            
                var estoqueBalanco = new EstoqueBalancoVO();

                IList<EstoqueBalancoVO> listaEstoqueBalanco;
                using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    // Only ids are projected, since the method needs just the number of open
                    // counts and the single id.
                    var query = QueryCommand.Of(em, estoqueBalanco)
                    .Select
                    (
                        () => estoqueBalanco.Id
                    )
                    .Where
                    (
                        DetachedCriteria.New
                        (
                            () => estoqueBalanco.Empresa.Id == this.UserCredentialsSoapHeader.Empresa,
                            //Precisa ser sempre aberto
                            () => estoqueBalanco.Estado == PelnoDex.Domain.Enums.Estoque.EstoqueBalancoEstadoEnum.Aberto
                        )
                    );

                    // Exactly one open count is accepted: two or more raise the first error, none
                    // raises the second, and one returns its plain id in Result.
                    listaEstoqueBalanco = query.ToList<EstoqueBalancoVO>();

                    //Está sendo Gravado para mais de um balanço simultaneamente
                    if (listaEstoqueBalanco.Count > 1)
                        throw new Exception("Há mais de um balanço em estado Aberto no sistema gestor");

                    //Está sendo gravado sem balanço aberto
                    if (listaEstoqueBalanco.Count == 0)
                        throw new Exception("Não há balanços em aberto no sistema gestor");
                    
                    //result: retorna o código do balanco
                    wsResult.Result = listaEstoqueBalanco[0].Id;
                }
            }
            catch (Exception e)
            {
                wsResult.Erro = e.Message;
            }


            return wsResult;
        }
        
        /// <summary>
        /// Grava no Gestor todos os itens de balanço enviados pelo dispositivo móvel do coletor <code>MC3190</code>.
        /// </summary>
        /// <param name="listaItensBalanco">Código dos itens de balanço</param>
        /// <param name="estoqueBalancoId">Código do balanço obtido no método <see cref="MobileColetorService.GetBalancos"/></param>
        /// <param name="isContagemManual">Identifica se a contagem foi realizado manualmente</param>
        /// <returns>WsResult</returns>
        [SoapHeader("UserCredentialsSoapHeader")]
        [WebMethod]
        public WsResult GravarDadosBalancoMc3190(
            Byte[] listaItensBalanco,
            Int32 estoqueBalancoId,
            Boolean isContagemManual
        )
        {
            var wsResult = GetExporter();

            //Declarando e inicializando variáveis para gravar os dados de balanço.
            Int32 empresaId;
            // Company and user come from the SOAP header and are the same for every item, unlike
            // GravarDadosBalanco, which reads them from each item.
            Int32 usuarioId;
            Dictionary<String, decimal> codigoBarrasDictionary; 
            
            try
            {
                if (!this.IsAuthenticatedSemVendedor())
                    throw new Exception("Houve falha na autenticação do uso do serviço web");

                //obtendo usuário e empresa
                empresaId = this.UserCredentialsSoapHeader.Empresa;
                usuarioId = this.UserCredentialsSoapHeader.UsuarioLogado;

                if (!ModuloBusiness.HasModulo(EntityUtils.NewLoaded<EmpresaVO>(empresaId), ModuloBusiness.MODULO_COLETOR_BALANCO))
                    throw new Exception(DONT_HAS_MODULO_BALANCO);

                // The flag picks the parser. Manual files hold barcode|quantity lines; other files
                // hold one barcode per scan. Both produce barcode-to-quantity pairs with
                // duplicates summed.
                codigoBarrasDictionary = isContagemManual ? this.GetDictionaryCodigoBarrasManual(listaItensBalanco) : this.GetDictionaryCodigoBarras(listaItensBalanco);
                
                //faz a troca de informações
                using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    // One transaction covers every barcode, and the commit comes only after the
                    // loop finishes.
                    em.BeginTransaction();

                    foreach (var codigoBarrasDictionaryItem in codigoBarrasDictionary)
                    {
                        var estoqueBalancoVO = new EstoqueBalancoVO();
                        // The count is re-read for each barcode and must match both the given id
                        // and the header's company. If it doesn't and null comes back, reading
                        // Estado below throws into the catch.
                        var estoqueBalanco = EntityUtils.GetEntityByCriteria<EstoqueBalancoVO>
                            (
                                em,
                                estoqueBalancoVO,
                                ExpressionList.New(
                                    () => estoqueBalancoVO.Id,
                                    () => estoqueBalancoVO.Empresa.Id,
                                    () => estoqueBalancoVO.Data,
                                    () => estoqueBalancoVO.Estado
                                ),
                                DetachedCriteria.New(
                                    () => estoqueBalancoVO.Id == estoqueBalancoId,
                                    () => estoqueBalancoVO.Empresa.Id == empresaId
                                )
                            );

                        //valida se o balanco que está com os coletores abertos, está no mesmo estado (Aberto) que o gestor.
                        if (estoqueBalanco.Estado != PelnoDex.Domain.Enums.Estoque.EstoqueBalancoEstadoEnum.Aberto)
                            throw new Exception(String.Format("O Balanço de código {0} não está em estado ABERTO no sistema gestor", estoqueBalancoId));

                        // Built from the header ids, so these values are identical on every pass.
                        var empresa = EntityUtils.NewLoaded<EmpresaVO>(empresaId);
                        var usuario = EntityUtils.NewLoaded<UsuarioVO>(usuarioId);

                        // The dictionary key is matched exactly against Ean; the packaging id is
                        // projected here along with the product fields.
                        var produtoEmbalagemVO = new ProdutoEmbalagemVO();

                        //localizando o código de barras intergado no sistema
                        ProdutoEmbalagemVO produtoEmbalagem = EntityUtils.GetEntityByCriteria<ProdutoEmbalagemVO>
                        (
                            em,
                            produtoEmbalagemVO,
                            ExpressionList.New(
                                () => produtoEmbalagemVO.Id,
                                () => produtoEmbalagemVO.Produto.Id,
                                () => produtoEmbalagemVO.Produto.ProdutoEmbalagemTributavel.Id,
                                () => produtoEmbalagemVO.QtdeEmbalagem
                            ),
                            DetachedCriteria.New(
                                () => produtoEmbalagemVO.Ean == codigoBarrasDictionaryItem.Key
                            )
                        );
                        
                        // One unknown barcode ends the whole upload: the throw skips the commit,
                        // so barcodes already processed from the same file are not committed
                        // either.
                        if (produtoEmbalagem == null)
                            throw new Exception(String.Format("Não existe produto com o EAN [{0}] cadastrado no sistema gestor", codigoBarrasDictionaryItem.Key));

                        var estoqueBalancoItemVO = new EstoqueBalancoItemVO();
                        // Keyed on the product's taxable packaging, as in GravarDadosBalanco, so
                        // different packagings of one product add into a single item.
                        var estoqueBalancoItem = EntityUtils.GetEntityByCriteria<EstoqueBalancoItemVO>
                        (
                            em,
                            estoqueBalancoItemVO,
                            ExpressionList.New(
                                () => estoqueBalancoItemVO.ProdutoEmbalagem.Id,
                                () => estoqueBalancoItemVO.EstoqueContabilizado
                            ),
                            DetachedCriteria.New(
                                () => estoqueBalancoItemVO.EstoqueBalanco.Id == estoqueBalanco.Id,
                                () => estoqueBalancoItemVO.EstoqueBalanco.Empresa.Id == estoqueBalanco.Empresa.Id,
                                () => estoqueBalancoItemVO.ProdutoEmbalagem.Id == produtoEmbalagem.Produto.ProdutoEmbalagemTributavel.Id
                        )) ?? new EstoqueBalancoItemVO();

                        //obterndo informações para a troca de informaçãoes de balanço
                        var query = String.Format(EstoqueBusiness.QueryEstoque, estoqueBalanco.Data.FormatDate("yyyy.MM.dd") , " AND P.cProduto = " + produtoEmbalagem.Produto.Id);
                        // Same stock query as in GravarDadosBalanco; it needs at least one row for
                        // the product at the count date.
                        var tableEstoque = em.GetDataTable(query);
                        var rowEstoque = tableEstoque.Rows[0];                        
                        int estoqueAtual = ConvertibleUtils.ToInteger(rowEstoque["EstoqueAtual"]);                        
                        // The dictionary value counts packages: a barcode scanned 3 times on a
                        // 6-unit box gives 18, and a manual line with quantity 2,5 on a 12-unit
                        // box gives 30.
                        var estoqueEnviado = codigoBarrasDictionaryItem.Value * produtoEmbalagem.QtdeEmbalagem;                                                                                         
                        bool isReenvio = false;  

                        estoqueBalancoItem.EstoqueBalanco = estoqueBalanco;
                        estoqueBalancoItem.DataHora = DateTime.Now;
                        estoqueBalancoItem.EstoqueAtual = estoqueAtual;
                        estoqueBalancoItem.Usuario = usuario;
                        estoqueBalancoItem.ProdutoEmbalagem = produtoEmbalagem.Produto.ProdutoEmbalagemTributavel;
                        estoqueBalancoItem.EstoqueContabilizado += estoqueEnviado;

                        // A new item is inserted whole; an existing one gets its running total and
                        // three other fields updated and is logged as a resend.
                        if (!estoqueBalancoItem.IsLoaded)
                        {
                            em.Save(estoqueBalancoItem);
                        }
                        else
                        {
                            isReenvio = true;
                            em.Save(estoqueBalancoItem,
                                () => estoqueBalancoItem.EstoqueContabilizado,
                                () => estoqueBalancoItem.DataHora,
                                () => estoqueBalancoItem.Usuario,
                                () => estoqueBalancoItem.EstoqueAtual
                            );
                        }                                              

                        //fazendo o log
                        GerarLogEstoqueBalancoItem
                        (
                            em,
                            empresa,
                            usuario,
                            estoqueBalanco,
                            produtoEmbalagem,
                            estoqueBalancoItem.DataHora,
                            estoqueAtual,
                            estoqueBalancoItem.EstoqueContabilizado,
                            estoqueEnviado,
                            this.Context.Request.UserHostAddress,
                            isReenvio
                        );
                    }                    
                    em.CommitTransaction();
                }
            }
            catch (Exception e)
            {
                wsResult.Erro = e.Message;
            }

            return wsResult;
        }

        /// <summary>
        /// Grava no dicionario de códigos de barras informados na coleta, a chave é o código de barras e o value é a quantidade que foi coletado.
        /// Obtém os dados do arquivo txt enviado pelo coletor.
        /// </summary>
        /// <param name="listaItensBalanco">Array de bytes, onde é todo o conteudo do arquivo</param>
        /// <returns>Dicionario de códigos de barras coletado.</returns>
        private Dictionary<String, decimal> GetDictionaryCodigoBarras(Byte[] listaItensBalanco)
        {
            //Cria dicionario 
            Dictionary<String, decimal> codigoBarrasDictionary = new Dictionary<String, decimal>();
            // Reads the bytes as text lines using StreamReader's default encoding and counts each
            // line as one scan, e.g. lines A, B, A give A=2 and B=1. Lines are used exactly as
            // read, so a trailing space makes a separate key.
            try
            {
                //MemoryStream
                System.IO.MemoryStream stremMemory = new System.IO.MemoryStream(listaItensBalanco);
                // The reader wraps the MemoryStream, and disposing the reader closes both.
                using (System.IO.StreamReader streamReader = new System.IO.StreamReader(stremMemory))
                {
                    //Percorre cada registro de código de barras do arquivo
                    string codigoBarras = streamReader.ReadLine();
                    while (codigoBarras != null)
                    {
                        //adiciona/incrementa o código de barras
                        SetValueDictionary(codigoBarrasDictionary, codigoBarras);

                        //avança o cursor para o próximo registro
                        codigoBarras = streamReader.ReadLine();
                    }

                    //fecha o arquivo
                    streamReader.Close();
                }
            }
            catch (Exception)
            {
                // The rethrow passes parsing errors unchanged to the web method's catch, where
                // they become Erro.
                throw;
            }

            return codigoBarrasDictionary;
        }

        /// <summary>
        /// Incrementa em um o código de barras indormado
        /// </summary>
        /// <param name="codigoBarrasDictionary">somatória de itens de balanco, onde a key é o código de barras e o value a quantidade do item de balanço</param>
        /// <param name="codigoBarra">Código de barras coletado.</param>
        private void SetValueDictionary(Dictionary<String, decimal> codigoBarrasDictionary, String codigoBarra)
        {
            try
            {
                // Each call adds exactly one: a new key starts at 1 and an existing key goes up by
                // one. ReadLine never yields null inside the caller's loop, so the key is never
                // null here.
                if (codigoBarrasDictionary.ContainsKey(codigoBarra))
                    codigoBarrasDictionary[codigoBarra]++;
                else
                    codigoBarrasDictionary.Add(codigoBarra, 1);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Grava no dicionario de códigos de barras informados na coleta, a chave é o código de barras e o value é a quantidade que foi coletado.
        /// Obtém os dados do arquivo txt enviado pelo coletor.
        /// </summary>
        /// <param name="listaItensBalanco">Array de bytes, onde é todo o conteudo do arquivo</param>
        /// <returns>Dicionario de códigos de barras coletado.</returns>
        private Dictionary<String, decimal> GetDictionaryCodigoBarrasManual(Byte[] listaItensBalanco)
        {
            //Cria dicionario 
            Dictionary<String, decimal> codigoBarrasDictionary = new Dictionary<String, decimal>();
            try
            {
                //MemoryStream
                System.IO.MemoryStream stremMemory = new System.IO.MemoryStream(listaItensBalanco);
                using (System.IO.StreamReader streamReader = new System.IO.StreamReader(stremMemory))
                {
                    //Percorre cada registro de código de barras do arquivo
                    string registroCodigoBarras = streamReader.ReadLine();
                    // Each line should read barcode|quantity; the loop ends when ReadLine returns
                    // null at the end of the data.
                    while (registroCodigoBarras != null)
                    {
                        //adiciona/incrementa o código de barras
                        bool isCodigoBarras = true;
                        String codigoBarras = String.Empty;
                        
                        String quantidadeStr = String.Empty;

                        //quebrando por delimitador
                        foreach (String stringDelimitador in registroCodigoBarras.Split(new char[] { '|' }))
                        {
                            // The first field becomes the barcode and every later field overwrites
                            // quantidadeStr, so A|2|5 reads as barcode A with quantity 5, and a
                            // line without | leaves quantidadeStr empty.
                            if (isCodigoBarras)
                                codigoBarras = stringDelimitador;
                            else
                                quantidadeStr = stringDelimitador;

                            isCodigoBarras = false;
                        }

                        // Quantities parse with the Brazilian Portuguese culture, where the comma
                        // is the decimal separator: A|2,5 adds 2.5 to A, and a later line A|1
                        // brings A to 3.5.
                        SetValueDictionary(codigoBarrasDictionary, codigoBarras, ConvertibleUtils.ToDecimal(quantidadeStr, CultureUtils.PT_BR));

                        //avança o cursor para o próximo registro
                        registroCodigoBarras = streamReader.ReadLine();
                    }

                    //fecha o arquivo
                    streamReader.Close();
                }
            }
            catch (Exception)
            {
                throw;
            }

            return codigoBarrasDictionary;
        }
        /// <summary>
        /// Incrementa a quantidade do código de barras indormado
        /// </summary>
        /// <param name="codigoBarrasDictionary">somatória de itens de balanco, onde a key é o código de barras e o value a quantidade do item de balanço</param>
        /// <param name="codigoBarra">Código de barras coletado.</param>
        /// <param name="quantidade">Quantidade coletada.</param>
        private void SetValueDictionary(Dictionary<String, decimal> codigoBarrasDictionary, String codigoBarra, decimal quantidade)
        {
            try
            {
                // Adds the given quantity to the barcode's running sum and creates the key on
                // first sight; zero or negative quantities are added as given, so a line with -1
                // lowers the total.
                if (codigoBarrasDictionary.ContainsKey(codigoBarra))                    
                    codigoBarrasDictionary[codigoBarra] += quantidade;
                else
                    codigoBarrasDictionary.Add(codigoBarra, quantidade);
            }
            catch (Exception)
            {
                // The rethrow passes the exception unchanged to GetDictionaryCodigoBarrasManual,
                // which rethrows it in turn.
                throw;
            }
        }   
    }
}
