/*
 * Round-trips ERP entities through the data framework against the MariaDB schema that
 * DomainFixture builds. Each database test opens its own entity manager, writes inside a
 * transaction with Insert or Save, commits, then reads back with GetEntityByCriteria or GetAll,
 * and asserts that the values came back. An ExpressionList names the columns to load and a
 * DetachedCriteria names the filter. Every test in the class shares one database through
 * IClassFixture and nothing is deleted between tests, so every read filters by a generated id or
 * by a value that only one test writes. The last test reads a reseller record from JSON instead of
 * the database.
 */
using System;
using System.Linq;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Estoque;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Operacao.Estoque;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria;
using PelnoDex.Domain.Enums.Estoque;
using PelnoDex.Domain.Enums.NotaFiscal;
using PelnoDex.Domain.Enums.Pessoa;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.CalreLia.Model.Models;
using Veltatec.Data.Utils;
using Xunit;

namespace PelnoDex.Domain.Tests
{
    /// <summary>
    /// The ERP entities read and written through the data framework on MariaDB.
    /// </summary>
    public class DomainEntityTests : IClassFixture<DomainFixture>
    {
        /// <summary>
        /// Shared by every test in the class: xUnit builds it once before the class's tests and
        /// disposes it after them.
        /// </summary>
        private readonly DomainFixture fixture;

        public DomainEntityTests(DomainFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// Wraps EntityUtils.NewLoaded for the references the tests point at. Company 1, operation
        /// 40, model "55", NCM "22021000" and packaging 7 are rows DomainFixture seeds. Others,
        /// such as CFOP 5102, situation 1 or exit type 1, have no table at all. The fixture's
        /// tables declare no foreign keys, so those ids are stored as plain values.
        /// </summary>
        private static T Loaded<T>(object id) where T : Veltatec.Domain.Contracts.Contracts.Entity
            => EntityUtils.NewLoaded<T>(id);

        /// <summary>
        /// Inserts the person before the customer, because the customer row stores the person's key
        /// in cPessoa, read back later as Pessoa.Id. Both objects are inserted whole, which is why
        /// TbCad_Pessoa and TbCad_Cliente are created with all their columns. The caller owns the
        /// transaction.
        /// </summary>
        private static ClienteVO NovoCliente(IEntityManager em, string nome, string cpf)
        {
            var pessoa = new PessoaVO
            {
                NomeRazao = nome, CpfCnpj = cpf, RgIe = "MG1234567", TipoPessoa = "F",
                DataInclusao = new DateTime(2024, 1, 2, 10, 30, 0), IndicadorIe = PessoaIndicadorIeEnum.NaoContribuinte,
            };
            em.Insert(pessoa);
            var cliente = new ClienteVO { Pessoa = pessoa, DiaVencimento = 10, Observacao = "Paga no dia 10" };
            em.Insert(cliente);
            return cliente;
        }

        private static ProdutoGrupoVO NovoGrupo(IEntityManager em, string descricao)
        {
            // Descricao and Comissao fill the two NOT NULL columns of TbCad_ProdutoGrupo that have
            // no default.
            var grupo = new ProdutoGrupoVO { Descricao = descricao, Comissao = 2.5m };
            em.Insert(grupo);
            return grupo;
        }

        /// <summary>
        /// DescricaoVenda is the upper-cased description, so "Refrigerante lata" becomes
        /// "REFRIGERANTE LATA", which ProdutoComGrupoIdaEVolta checks.
        /// </summary>
        private static ProdutoVO NovoProduto(IEntityManager em, string descricao, ProdutoGrupoVO grupo)
        {
            var produto = new ProdutoVO
            {
                Descricao = descricao,
                DescricaoVenda = descricao.ToUpper(),
                Grupo = grupo,
                Origem = OrigemMercadoriaEnum.Nacional,
                NCM = Loaded<EfdNcmVO>("22021000"),
                Ativo = true,
            };
            // The listed properties are the columns TbCad_Produto is created with. Adding a
            // property here needs a matching column in the fixture.
            em.Save(produto, () => produto.Descricao, () => produto.DescricaoVenda, () => produto.Grupo,
                () => produto.Origem, () => produto.NCM, () => produto.Ativo);
            return produto;
        }

        [Fact]
        public void ClienteComEnderecoIdaEVolta()
        {
            using (var em = fixture.NewEm())
            {
                em.BeginTransaction();
                var cliente = NovoCliente(em, "Maria Souza", "12345678909");
                var pessoa = cliente.Pessoa;
                em.Insert(new PessoaEnderecoVO { Pessoa = pessoa, Descricao = "Rua das Flores", Numero = "12", Cep = "30100-000", Padrao = true });
                // The reads below run after the commit, on the same entity manager.
                em.CommitTransaction();

                var c = new ClienteVO();
                // Copied into a local so the filter compares the queried c.Id with a fixed value
                // instead of with another property of c.
                var clienteId = cliente.Id;
                // Only the listed columns are loaded. c.Pessoa.Id is filled from the customer
                // row's cPessoa and checked against the person inserted above.
                c = em.GetEntityByCriteria(c, ExpressionList.New(() => c.Id, () => c.DiaVencimento, () => c.Observacao, () => c.Pessoa.Id),
                    DetachedCriteria.New(() => c.Id == clienteId));
                Assert.Equal(pessoa.Id, c.Pessoa.Id);
                Assert.Equal(10, c.DiaVencimento);
                Assert.Equal("Paga no dia 10", c.Observacao);

                var p = new PessoaVO();
                var pessoaId = pessoa.Id;
                // With no ExpressionList the person is read whole. The DATETIME column keeps
                // 10:30:00 exactly because the value has no fractional seconds.
                p = em.GetEntityByCriteria(p, DetachedCriteria.New(() => p.Id == pessoaId));
                Assert.Equal("12345678909", p.CpfCnpj);
                Assert.Equal(new DateTime(2024, 1, 2, 10, 30, 0), p.DataInclusao);

                var e = new PessoaEnderecoVO();
                // Filtered by this test's person key, so Assert.Single holds even though other
                // tests add persons to the same tables.
                var enderecos = em.GetAll(e, ExpressionList.New(() => e.Id, () => e.Descricao, () => e.Numero, () => e.Cep, () => e.Padrao),
                    DetachedCriteria.New(() => e.Pessoa.Id == pessoaId)).Cast<PessoaEnderecoVO>().ToList();
                var endereco = Assert.Single(enderecos);
                Assert.Equal("Rua das Flores", endereco.Descricao);
                Assert.Equal("30100-000", endereco.Cep);
                Assert.True(endereco.Padrao);
            }
        }

        [Fact]
        public void ProdutoComGrupoIdaEVolta()
        {
            using (var em = fixture.NewEm())
            {
                em.BeginTransaction();
                var grupo = NovoGrupo(em, "Bebidas");
                var produto = NovoProduto(em, "Refrigerante lata", grupo);
                em.CommitTransaction();

                var p = new ProdutoVO();
                var id = produto.Id;
                // NCM.Id is the string key "22021000" of TbCad_EFD_NCM, while Grupo.Id is the
                // numeric key read from cProdutoGrupo.
                p = em.GetEntityByCriteria(p, ExpressionList.New(() => p.Id, () => p.Descricao, () => p.DescricaoVenda,
                    () => p.Grupo.Id, () => p.Origem, () => p.NCM.Id, () => p.Ativo), DetachedCriteria.New(() => p.Id == id));
                Assert.Equal("REFRIGERANTE LATA", p.DescricaoVenda);
                Assert.Equal(grupo.Id, p.Grupo.Id);
                Assert.Equal("22021000", p.NCM.Id);
                Assert.True(p.Ativo);
            }
        }

        [Fact]
        public void BelongsToCarregaOPaiPeloJoin()
        {
            using (var em = fixture.NewEm())
            {
                em.BeginTransaction();
                // The group names are used by no other test, which keeps the later Assert.Single
                // valid although other tests add products and groups.
                NovoProduto(em, "Queijo minas", NovoGrupo(em, "Frios"));
                NovoProduto(em, "Suco de uva", NovoGrupo(em, "Sucos"));
                em.CommitTransaction();

                var p = new ProdutoVO();
                // The filter is on a column of the parent TbCad_ProdutoGrupo, so the read has to
                // join that table. Of the two products only "Queijo minas" belongs to "Frios".
                var produtos = em.GetAll(p, ExpressionList.New(() => p.Id, () => p.Descricao, () => p.Grupo.Descricao),
                    DetachedCriteria.New(() => p.Grupo.Descricao == "Frios")).Cast<ProdutoVO>().ToList();
                var queijo = Assert.Single(produtos);
                Assert.Equal("Queijo minas", queijo.Descricao);
                Assert.Equal("Frios", queijo.Grupo.Descricao);
            }
        }

        [Fact]
        public void NotaFiscalPropriaComItemIdaEVolta()
        {
            using (var em = fixture.NewEm())
            {
                var empresa = Loaded<EmpresaVO>(1d);
                var operacao = Loaded<OperacaoVO>(40d);
                // TbOpr_Operacao's key is (cOperacao, cEmpresa), so the operation reference
                // carries company 1 as well as its id 40.
                operacao.Empresa = empresa;
                em.BeginTransaction();
                var nota = new NotaFiscalPropriaVO
                {
                    Empresa = empresa, Modelo = Loaded<NotaFiscalModeloVO>("55"), Serie = "1", Operacao = operacao,
                    Cfop = Loaded<EfdCfopVO>(5102d), DataEmissao = new DateTime(2024, 3, 4, 8, 0, 0),
                    Estado = NotaFiscalPropriaEstado.Autorizada, TotalNotaValor = 30m,
                };
                em.Save(nota, () => nota.Empresa, () => nota.Modelo, () => nota.Serie, () => nota.Operacao, () => nota.Cfop,
                    () => nota.DataEmissao, () => nota.Estado, () => nota.TotalNotaValor);
                var item = new NotaFiscalPropriaItemVO
                {
                    NotaFiscalPropria = nota, Descricao = "Refrigerante lata", ProdutoEmbalagem = Loaded<ProdutoEmbalagemVO>(7d),
                    Quantidade = 3m, ValorUnitarioBruto = 10m, ValorTotalLiquido = 30m,
                };
                // The item is saved after the note so that it can carry the note's Numero,
                // company, model and serie. Those values, together with the item's own id, form
                // the key of TbOpr_NotaFiscalPropriaItem.
                em.Save(item, () => item.NotaFiscalPropria, () => item.Descricao, () => item.ProdutoEmbalagem,
                    () => item.Quantidade, () => item.ValorUnitarioBruto, () => item.ValorTotalLiquido);
                em.CommitTransaction();
                // Numero was never set on the note, so this checks that saving filled it. The
                // reads below key on that value.
                Assert.NotNull(nota.Numero);

                var n = new NotaFiscalPropriaVO();
                var numero = nota.Numero;
                // The note's key is (Numero, cEmpresa, cNotaFiscalModelo, Serie). The filter names
                // three of its parts, and this test writes only one note.
                n = em.GetEntityByCriteria(n, ExpressionList.New(() => n.Numero, () => n.Serie, () => n.Estado, () => n.TotalNotaValor, () => n.Operacao.Id),
                    DetachedCriteria.New(() => n.Numero == numero, () => n.Empresa.Id == 1d, () => n.Serie == "1"));
                Assert.Equal(NotaFiscalPropriaEstado.Autorizada, n.Estado);
                Assert.Equal(30m, n.TotalNotaValor);
                Assert.Equal(40d, n.Operacao.Id);

                var i = new NotaFiscalPropriaItemVO();
                // Items are found through the note's Numero and company, both of which are stored
                // on each item row.
                var itens = em.GetAll(i, ExpressionList.New(() => i.Id, () => i.Descricao, () => i.ProdutoEmbalagem.Id, () => i.Quantidade, () => i.ValorTotalLiquido),
                    DetachedCriteria.New(() => i.NotaFiscalPropria.Numero == numero, () => i.NotaFiscalPropria.Empresa.Id == 1d))
                    .Cast<NotaFiscalPropriaItemVO>().ToList();
                var lido = Assert.Single(itens);
                Assert.Equal(7d, lido.ProdutoEmbalagem.Id);
                Assert.Equal(3m, lido.Quantidade);
                Assert.Equal(30m, lido.ValorTotalLiquido);
            }
        }

        [Fact]
        public void TituloAReceberIdaEVolta()
        {
            using (var em = fixture.NewEm())
            {
                em.BeginTransaction();
                var clienteId = NovoCliente(em, "Jose Lima", "98765432100").Id;
                // The fixture defines VwCad_Cliente as every TbCad_Cliente row, so the customer
                // just inserted is there for the ClienteVW reference. Persisted is stored in a
                // TINYINT(1) column.
                var titulo = new DocumentoContratoReceberVO
                {
                    Empresa = Loaded<EmpresaVO>(1d), Cliente = Loaded<ClienteVW>(clienteId), Situacao = Loaded<DocumentoSituacaoVO>(1d),
                    QuantidadeParcelas = 3, ValorTotal = 300m, ValorPorParcela = 100m,
                    DataEmissao = new DateTime(2024, 5, 6), HoraEmissao = new TimeSpan(9, 30, 0),
                    DataVencimento = new DateTime(2024, 6, 6), HoraVencimento = new TimeSpan(18, 0, 0),
                    Referencia = "NF 123", Persisted = true,
                };
                em.Insert(titulo);
                em.CommitTransaction();

                var d = new DocumentoContratoReceberVO();
                var id = titulo.Id;
                d = em.GetEntityByCriteria(d, ExpressionList.New(() => d.Id, () => d.Cliente.Id, () => d.QuantidadeParcelas, () => d.ValorTotal,
                        () => d.DataVencimento, () => d.HoraEmissao, () => d.DataLiquidacao, () => d.Referencia, () => d.Persisted),
                    DetachedCriteria.New(() => d.Id == id, () => d.Empresa.Id == 1d));
                // DataLiquidacao was never set and its column allows NULL, so it must read back as
                // null. HoraEmissao goes through a TIME column and must come back as 09:30:00.
                Assert.Equal(clienteId, d.Cliente.Id);
                Assert.Equal(300m, d.ValorTotal);
                Assert.Equal(new DateTime(2024, 6, 6), d.DataVencimento);
                Assert.Equal(new TimeSpan(9, 30, 0), d.HoraEmissao);
                Assert.Null(d.DataLiquidacao);
                Assert.True(d.Persisted);
            }
        }

        [Fact]
        public void AtendimentoFreteEOutrasDespesasDoProdutoIdaEVolta()
        {
            using (var em = fixture.NewEm())
            {
                em.BeginTransaction();
                // Only the company and the two values are saved. Both columns default to 0, so
                // reading back 12 and 3 shows the values were written rather than defaulted.
                var atendimento = new AtendimentoVO { Empresa = Loaded<EmpresaVO>(1d), FreteProdutoValor = 12m, OutrasDespesasProdutoValor = 3m };
                em.Save(atendimento, () => atendimento.Empresa, () => atendimento.FreteProdutoValor, () => atendimento.OutrasDespesasProdutoValor);
                em.CommitTransaction();

                var a = new AtendimentoVO();
                var id = atendimento.Id;
                a = em.GetEntityByCriteria(a, ExpressionList.New(() => a.Id, () => a.FreteProdutoValor, () => a.OutrasDespesasProdutoValor),
                    DetachedCriteria.New(() => a.Id == id, () => a.Empresa.Id == 1d));
                Assert.Equal(12m, a.FreteProdutoValor);
                Assert.Equal(3m, a.OutrasDespesasProdutoValor);
            }
        }

        [Fact]
        public void MarcaSemDataAlteracaoIdaEVolta()
        {
            using (var em = fixture.NewEm())
            {
                em.BeginTransaction();
                // DataAlteracao is left unset. Its column is DATETIME NULL, so the read must give
                // null rather than a default date.
                var marca = new ProdutoMarcaVO { Descricao = "Acme" };
                em.Insert(marca);
                em.CommitTransaction();

                var m = new ProdutoMarcaVO();
                var id = marca.Id;
                m = em.GetEntityByCriteria(m, ExpressionList.New(() => m.Id, () => m.DataAlteracao), DetachedCriteria.New(() => m.Id == id));
                Assert.Null(m.DataAlteracao);
            }
        }

        [Fact]
        public void SaidaDiversaSemNotaFiscalIdaEVolta()
        {
            using (var em = fixture.NewEm())
            {
                var operacao = Loaded<OperacaoVO>(40d);
                // As in the invoice test, the operation needs its company to fill the two-part key
                // of TbOpr_Operacao.
                operacao.Empresa = Loaded<EmpresaVO>(1d);
                // Saved whole, as FrmSaidaDiversaEstoqueOperacao starts a withdrawal.
                var saida = new SaidaDiversaEstoqueVO
                {
                    Empresa = Loaded<EmpresaVO>(1d), TipoSaida = Loaded<TipoSaidaDiversaEstoqueVO>(1d), Operacao = operacao,
                    Observacoes = "Consumo interno", Estado = SaidaDiversaEstoqueEstadoEnum.Aberta,
                };
                em.BeginTransaction();
                // No property list is given, which is why TbOpr_SaidaDiversaEstoque is created
                // with all of its columns.
                em.Save(saida);
                em.CommitTransaction();

                var s = new SaidaDiversaEstoqueVO();
                var id = saida.Id;
                // DataNotaFiscalPropria was not set on the exit and its column allows NULL, so it
                // must read back null.
                s = em.GetEntityByCriteria(s, ExpressionList.New(() => s.Id, () => s.Estado, () => s.DataNotaFiscalPropria),
                    DetachedCriteria.New(() => s.Id == id, () => s.Empresa.Id == 1d));
                Assert.Equal(SaidaDiversaEstoqueEstadoEnum.Aberta, s.Estado);
                Assert.Null(s.DataNotaFiscalPropria);
            }
        }

        [Fact]
        public void ColunaObrigatoriaVaziaERecusada()
        {
            using (var em = fixture.NewEm())
            {
                em.BeginTransaction();
                // ProdutoGrupoVO.Descricao is IsNullable = false: a group without it is not stored.
                var erro = Assert.ThrowsAny<Exception>(() => em.Insert(new ProdutoGrupoVO { Comissao = 1m }));
                // The transaction is rolled back before the message is checked, so it is ended
                // even if the assertion below throws.
                em.RollbackTransaction();
                // ThrowsAny accepts any exception type, so only the message has to name the
                // missing column.
                Assert.Contains("Descricao", erro.Message);
            }
        }

        [Fact]
        public void RevendaLeCnpjDeQuatorzeDigitos()
        {
            // The 14-digit number 12345678000195 exceeds Int32.MaxValue (2147483647). The test
            // checks that it is read intact from a JSON number.
            var revenda = Newtonsoft.Json.JsonConvert.DeserializeObject<Revenda>("{ \"cnpjcpf\": 12345678000195, \"nome\": \"Revenda Sul\" }");
            Assert.Equal(12345678000195L, revenda.cnpjcpf);
        }
    }
}
