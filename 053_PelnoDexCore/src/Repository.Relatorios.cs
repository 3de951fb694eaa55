/*
 * The report half of the partial Repository class: one method that rebuilds the report indexes
 * from a fixed, hand-written list. Entries run in ascending number from 1 to 275, with a few
 * numbers skipped, and end with 10000. Every entry repeats one pattern: a manifest resource name
 * that starts with the report number, a RelatorioVO whose Path is that number plus .frx, a menu
 * read from Menus by key or left null, and one AddRelatorio call. Nothing here checks that the
 * number, the Path and the resource prefix agree, so they have to be kept in step by hand.
 */
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Domain.Entities.Sistema.Relatorio;
using System.Collections.Generic;
using System.IO;

#pragma warning restore CS0108 // Member hides inherited member; missing new keyword
#pragma warning restore CS1591 // Comentários em XML

namespace PelnoDex.Core
{
	public static partial class Repository
	{
		/// <summary>
		/// Builds the catalogue of built-in printable reports and fills both indexes. Each entry
		/// pairs the manifest resource name of its embedded template with a RelatorioVO that holds
		/// the number, titles, note and owning menu. Menus is read by key for almost every entry,
		/// so it must already be filled when this runs. A key missing from Menus throws
		/// KeyNotFoundException and stops the registration of every report after it.
		/// </summary>
		private static void InitRelatorios()
		{
			// Both indexes are replaced with new instances on each call, so calling this again
			// discards earlier entries instead of duplicating them. Any reference taken before the
			// call keeps pointing at the old dictionaries.
			Relatorios = new Dictionary<string, RelatorioVO>();
			// Keyed by double, so lookups by report number must pass a double. A value computed at
			// runtime has to equal the stored whole number exactly to be found.
			RelatoriosById = new Dictionary<double, RelatorioVO>();

			#region 1 - Cadastros - Bairro.frx
			// Manifest resource names are case sensitive and must match the embedded file name
			// character for character, including spaces, accents and punctuation. The number at
			// the start of the name is what ties the resource to the Id set below.
			var resourcePath1 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.1 - Cadastros - Bairro.frx";
			// Descricao holds the long label and Titulo the short one. Path is the Id followed by
			// .frx, so Id 1 maps to 1.frx. Menus key 167 is read again for reports 28, 30, 43 and
			// 10000.
			var relatorioVO1 = new RelatorioVO
			{
				Id = 1,
				Descricao = "Relatório de Bairro",
				Titulo = "Bairro",
				Path = "1.frx",
				Menu = Menus[167],
				Observacao = "Exibe os bairros cadastrados no sistema"
			};
			// AddRelatorio fills both indexes from this pair. Because Dictionary rejects a
			// repeated key with Add, every Id and template name used in this method must be
			// unique.
			AddRelatorio(resourcePath1, relatorioVO1);
			#endregion

			#region 2 - Cadastros - Cliente - Conceito.frx
			var resourcePath2 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.2 - Cadastros - Cliente - Conceito.frx";
			// Menus key 21 is shared by reports 2, 5, 6, 7 and 8. Moving them to another menu
			// means editing each of those five entries.
			var relatorioVO2 = new RelatorioVO
			{
				Id = 2,
				Descricao = "Relatório de Cliente por Conceito",
				Titulo = "Conceito",
				Path = "2.frx",
				Menu = Menus[21],
				Observacao = "Exibe os conceitos(caracterização do cliente) cadastrados no sistema"

			};
			AddRelatorio(resourcePath2, relatorioVO2);
			#endregion

			#region 3 - Cadastros - Cliente - Pessoa Fisica.frx
			// The resource spells Fisica without its accent, while Descricao and Titulo write
			// Física. The resource spelling is the one that has to match the embedded file.
			var resourcePath3 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.3 - Cadastros - Cliente - Pessoa Fisica.frx";
			var relatorioVO3 = new RelatorioVO
			{
				Id = 3,
				Descricao = "Relatório de Cliente Pessoa Física",
				Titulo = "Cliente Pessoa Física",
				Path = "3.frx",
				Menu = Menus[18],
				Observacao = "Exibe os clientes pessoas físicas cadastrados no sistema"
			};
			AddRelatorio(resourcePath3, relatorioVO3);
			#endregion

			#region 4 - Cadastros - Cliente - Pessoa Juridica.frx
			var resourcePath4 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.4 - Cadastros - Cliente - Pessoa Juridica.frx";
			// Same menu key 18 as reports 3, 9, 189, 190 and 210. Path 4.frx follows the number
			// and does not depend on the longer resource name.
			var relatorioVO4 = new RelatorioVO
			{
				Id = 4,
				Descricao = "Relatório de Cliente Pessoa Jurídica",
				Titulo = "Cliente Pessoa Jurídica",
				Path = "4.frx",
				Menu = Menus[18],
				Observacao = "Exibe os clientes pessoas jurídicas cadastrados no sistema"
			};
			AddRelatorio(resourcePath4, relatorioVO4);
			#endregion

			#region 5 - Cadastros - Cliente - Regiao.frx
			// The resource segment Regiao is unaccented while the titles read Região. Only the
			// resource string is compared with the embedded file name; the titles are free text.
			var resourcePath5 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.5 - Cadastros - Cliente - Regiao.frx";
			var relatorioVO5 = new RelatorioVO
			{
				Id = 5,
				Descricao = "Relatório de Cliente por Região",
				Titulo = "Região",
				Path = "5.frx",
				Menu = Menus[21],
				Observacao = "Exibe as regiões de clientes cadastradas no sistema"
			};
			AddRelatorio(resourcePath5, relatorioVO5);
			#endregion

			#region 6 - Cadastros - Cliente - Rota.frx
			var resourcePath6 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.6 - Cadastros - Cliente - Rota.frx";
			// Registered under key 21 with reports 2, 5, 7 and 8. Id 6, Path 6.frx and the
			// resource prefix 6 have to stay equal if this report is ever renumbered.
			var relatorioVO6 = new RelatorioVO
			{
				Id = 6,
				Descricao = "Relatório de Cliente por Rota",
				Titulo = "Rota",
				Path = "6.frx",
				Menu = Menus[21],
				Observacao = "Exibe as rotas de clientes cadastradas no sistema"
			};
			AddRelatorio(resourcePath6, relatorioVO6);
			#endregion

			#region 7 - Cadastros - Cliente - Segmento.frx
			var resourcePath7 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.7 - Cadastros - Cliente - Segmento.frx";
			// Titulo Segmento is also the Titulo of report 26, so the short title alone does not
			// identify a report. Id 7 and Menus key 21 do.
			var relatorioVO7 = new RelatorioVO
			{
				Id = 7,
				Descricao = "Relatório de Cliente por Segmento",
				Titulo = "Segmento",
				Path = "7.frx",
				Menu = Menus[21],
				Observacao = "Exibe os segmentos de clientes cadastrados no sistema"
			};
			AddRelatorio(resourcePath7, relatorioVO7);
			#endregion

			#region 8 - Cadastros - Cliente - Tipo.frx

			var resourcePath8 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.8 - Cadastros - Cliente - Tipo.frx";
			// Titulo Tipo repeats report 27's Titulo. The two are told apart by Id, Descricao and
			// menu key: 21 here, 33 there.
			var relatorioVO8 = new RelatorioVO
			{
				Id = 8,
				Descricao = "Relatório de Cliente por Tipo",
				Titulo = "Tipo",
				Path = "8.frx",
				Menu = Menus[21],
				Observacao = "Exibe os tipos de clientes cadastrados no sistema"
			};
			AddRelatorio(resourcePath8, relatorioVO8);
			#endregion

			#region 9 - Cadastros - Cliente.frx
			var resourcePath9 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.9 - Cadastros - Cliente.frx";
			// Covers both person kinds, so it shares menu key 18 with report 3 for Física and
			// report 4 for Jurídica.
			var relatorioVO9 = new RelatorioVO
			{
				Id = 9,
				Descricao = "Relatório de Clientes PF e PJ",
				Titulo = "Cliente Pessoa Física e Jurídica",
				Path = "9.frx",
				Menu = Menus[18],
				Observacao = "Exibe os clientes pessoa física e jurídica cadastrados no sistema"
			};
			AddRelatorio(resourcePath9, relatorioVO9);
			#endregion

			#region 10 - Cadastros - Financeiro - Banco.frx
			var resourcePath10 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.10 - Cadastros - Financeiro - Banco.frx";
			// Menus key 62 is read here and again for reports 16 and 59. Descricao and Titulo
			// differ only by the Relatório de prefix.
			var relatorioVO10 = new RelatorioVO
			{
				Id = 10,
				Descricao = "Relatório de Banco",
				Titulo = "Banco",
				Path = "10.frx",
				Menu = Menus[62],
				Observacao = "Exibe os Bancos cadastrados no sistema"
			};
			AddRelatorio(resourcePath10, relatorioVO10);
			#endregion

			#region 11 - Cadastros - Financeiro - Bandeira Cartao.frx

			var resourcePath11 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.11 - Cadastros - Financeiro - Bandeira Cartao.frx";
			// Key 65 groups this report with report 19 only. The resource writes Cartao
			// unaccented, while Descricao writes Cartão.
			var relatorioVO11 = new RelatorioVO
			{
				Id = 11,
				Descricao = "Relatório Bandeira de Cartão de Crédito",
				Titulo = "Bandeira",
				Path = "11.frx",
				Menu = Menus[65],
				Observacao = "Exibe as bandeiras de cartões cadastradas no sistema"
			};
			AddRelatorio(resourcePath11, relatorioVO11);
			#endregion

			#region 12 - Operacoes - Financeiro - Contas a Receber - Vencimento.frx
			var resourcePath12 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.12 - Operacoes - Financeiro - Contas a Receber - Vencimento.frx";
			// Numbered among the register reports, but its resource segment is Operacoes and its
			// menu key is 193, the key most receivables reports in this method use.
			var relatorioVO12 = new RelatorioVO
			{
				Id = 12,
				Descricao = "Relatório de Cobrança",
				Titulo = "Cobrança por Vencimento",
				Path = "12.frx",
				Menu = Menus[193],
				Observacao = "Exibe as Contas a Receber por Vencimento"
			};
			AddRelatorio(resourcePath12, relatorioVO12);
			#endregion

			#region 13 - Cadastros - Financeiro - Centro de Custo Grupo.frx

			var resourcePath13 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.13 - Cadastros - Financeiro - Centro de Custo Grupo.frx";
			// Reports 13, 14 and 15 read Menus key 51 one after another, so they always sit under
			// the same menu.
			var relatorioVO13 = new RelatorioVO
			{
				Id = 13,
				Descricao = "Relatório de Centro de Custo Grupo",
				Titulo = "Centro de Custo Grupo",
				Path = "13.frx",
				Menu = Menus[51],
				Observacao = "Exibe os grupos de centro de custo cadastrados no sistema"
			};
			AddRelatorio(resourcePath13, relatorioVO13);
			#endregion

			#region 14 - Cadastros - Financeiro - Centro de Custo SubGrupo.frx

			// The resource writes SubGrupo as one word, while Descricao and Titulo write
			// Sub-Grupo. Keep the resource spelling when renaming the file.
			var resourcePath14 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.14 - Cadastros - Financeiro - Centro de Custo SubGrupo.frx";
			var relatorioVO14 = new RelatorioVO
			{
				Id = 14,
				Descricao = "Relatório de Centro de Custo Sub-Grupo",
				Titulo = "Centro de Custo Sub-Grupo",
				Path = "14.frx",
				Menu = Menus[51],
				Observacao = "Exibe os sub-grupos de centro de custo cadastrados no sistema"
			};
			AddRelatorio(resourcePath14, relatorioVO14);
			#endregion

			#region 15 - Cadastros - Financeiro - Centro de Custo.frx

			var resourcePath15 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.15 - Cadastros - Financeiro - Centro de Custo.frx";
			// Last of the three key-51 entries. Path 15.frx is typed by hand rather than derived,
			// so renumbering needs the Path changed too.
			var relatorioVO15 = new RelatorioVO
			{
				Id = 15,
				Descricao = "Relatório de Centro de Custo",
				Titulo = "Centro de Custo",
				Path = "15.frx",
				Menu = Menus[51],
				Observacao = "Exibe os centro de custos cadastrados no sistema"
			};
			AddRelatorio(resourcePath15, relatorioVO15);
			#endregion

			#region 16 - Cadastros - Financeiro - Conta Bancaria.frx

			var resourcePath16 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.16 - Cadastros - Financeiro - Conta Bancaria.frx";
			// Menu key 62 again, as for reports 10 and 59. Bancaria is written without its accent
			// in every field of this entry.
			var relatorioVO16 = new RelatorioVO
			{
				Id = 16,
				Descricao = "Relatório Conta Bancaria",
				Titulo = "Conta Bancaria",
				Path = "16.frx",
				Menu = Menus[62],
			};
			// This entry sets no Observacao, so the note keeps whatever default RelatorioVO gives
			// it rather than an empty string. Entries that set "" explicitly and entries that omit
			// it may therefore behave differently where the note is shown.
			AddRelatorio(resourcePath16, relatorioVO16);
			#endregion

			#region 17 - Cadastros - Financeiro - Forma de Pagamento.frx

			var resourcePath17 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.17 - Cadastros - Financeiro - Forma de Pagamento.frx";
			// Reports 17 and 18 are the only two that read Menus key 48.
			var relatorioVO17 = new RelatorioVO
			{
				Id = 17,
				Descricao = "Relatório Forma de Pagamento",
				Titulo = "Forma de Pagamento",
				Path = "17.frx",
				Menu = Menus[48],
				Observacao = "Exibe as formas de pagamentos cadastrado no sistema"
			};
			AddRelatorio(resourcePath17, relatorioVO17);
			#endregion

			#region 18 - Cadastros - Financeiro - Meio de Pagamento.frx

			var resourcePath18 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.18 - Cadastros - Financeiro - Meio de Pagamento.frx";
			// The note holds two sentences in one string with no line break, unlike the later
			// notes that embed CR LF pairs.
			var relatorioVO18 = new RelatorioVO
			{
				Id = 18,
				Descricao = "Relatório Meio de Pagamento",
				Titulo = "Meio de Pagamento",
				Path = "18.frx",
				Menu = Menus[48],
				Observacao = "Exibe os meios de pagamentos cadastrados no sistema. Existem meios de pagamentos pré-cadastrados"
			};
			AddRelatorio(resourcePath18, relatorioVO18);
			#endregion

			#region 19 - Cadastros - Financeiro - Operadora do Cartao.frx
			var resourcePath19 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.19 - Cadastros - Financeiro - Operadora do Cartao.frx";
			// Second and last user of Menus key 65, after report 11. Operadora do Cartao in the
			// resource becomes plain Operadora in Titulo.
			var relatorioVO19 = new RelatorioVO
			{
				Id = 19,
				Descricao = "Relatório de Operadora de Cartão",
				Titulo = "Operadora",
				Path = "19.frx",
				Menu = Menus[65],
				Observacao = "Exibe as operadoras de cartão cadastradas no sistema"
			};
			AddRelatorio(resourcePath19, relatorioVO19);
			#endregion

			#region 20 - Cadastros - Financeiro - Portador.frx

			var resourcePath20 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.20 - Cadastros - Financeiro - Portador.frx";
			// Menus key 58 is read here and for report 22 only.
			var relatorioVO20 = new RelatorioVO
			{
				Id = 20,
				Descricao = "Relatório de Portador",
				Titulo = "Portador",
				Path = "20.frx",
				Menu = Menus[58],
				Observacao = "Exibe os portadores cadastrados no sistema"
			};
			AddRelatorio(resourcePath20, relatorioVO20);
			#endregion

			#region 21 - Cadastros - Financeiro - Registradora.frx

			var resourcePath21 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.21 - Cadastros - Financeiro - Registradora.frx";
			// The only entry in the method that reads Menus key 55.
			var relatorioVO21 = new RelatorioVO
			{
				Id = 21,
				Descricao = "Relatório de Registradora",
				Titulo = "Registradora",
				Path = "21.frx",
				Menu = Menus[55],
				Observacao = "Exibe as registradoras cadastradas no sistema"
			};
			AddRelatorio(resourcePath21, relatorioVO21);
			#endregion

			#region 22 - Cadastros - Financeiro - Tipo do Documento.frx

			var resourcePath22 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.22 - Cadastros - Financeiro - Tipo do Documento.frx";
			// Titulo says Tipo de Documento while Descricao says Tipo do Documento, as the
			// resource does. The fields are set independently and need not agree.
			var relatorioVO22 = new RelatorioVO
			{
				Id = 22,
				Descricao = "Relatório de Tipo do Documento",
				Titulo = "Tipo de Documento",
				Path = "22.frx",
				Menu = Menus[58],
				Observacao = "Exibe os tipos de documentos cadastradas no sistema"
			};
			AddRelatorio(resourcePath22, relatorioVO22);
			#endregion

			#region 23 - Cadastros - Fornecedor - Fornecedores.frx

			var resourcePath23 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.23 - Cadastros - Fornecedor - Fornecedores.frx";
			// Reports 23, 24 and 25 all read Menus key 30. Titulo abbreviates the person kinds as
			// PJ and PF.
			var relatorioVO23 = new RelatorioVO
			{
				Id = 23,
				Descricao = "Relatório de Fornecedores",
				Titulo = "Fornecedores PJ e PF",
				Path = "23.frx",
				Menu = Menus[30],
				Observacao = "Exibe os fornecedores pessoa física e jurídica cadastrados no sistema"
			};
			AddRelatorio(resourcePath23, relatorioVO23);
			#endregion

			#region 24 - Cadastros - Fornecedor - Pessoa Fisica.frx
			var resourcePath24 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.24 - Cadastros - Fornecedor - Pessoa Fisica.frx";
			// Same menu key 30 as reports 23 and 25. The resource reads Pessoa Fisica without an
			// accent; the titles use Física.
			var relatorioVO24 = new RelatorioVO
			{
				Id = 24,
				Descricao = "Relatório de Fornecedores Pessoa Física",
				Titulo = "Fornecedores PF",
				Path = "24.frx",
				Menu = Menus[30],
				Observacao = "Exibe os fornecedores pessoa física cadastrados no sistema"
			};
			AddRelatorio(resourcePath24, relatorioVO24);
			#endregion

			#region 25 - Cadastros - Fornecedor - Pessoa Juridica.frx

			var resourcePath25 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.25 - Cadastros - Fornecedor - Pessoa Juridica.frx";
			// Last of the key-30 supplier entries. As everywhere else, Path 25.frx mirrors the Id.
			var relatorioVO25 = new RelatorioVO
			{
				Id = 25,
				Descricao = "Relatório de Fornecedores Pessoa Jurídica",
				Titulo = "Fornecedores PJ",
				Path = "25.frx",
				Menu = Menus[30],
				Observacao = "Exibe os fornecedores pessoa jurídica cadastrados no sistema"
			};
			AddRelatorio(resourcePath25, relatorioVO25);
			#endregion

			#region 26 - Cadastros - Fornecedor - Segmento.frx

			var resourcePath26 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.26 - Cadastros - Fornecedor - Segmento.frx";
			// Menus key 33 is shared with report 27 only. Titulo Segmento duplicates report 7's
			// Titulo.
			var relatorioVO26 = new RelatorioVO
			{
				Id = 26,
				Descricao = "Relatório de Segmento",
				Titulo = "Segmento",
				Path = "26.frx",
				Menu = Menus[33],
				Observacao = "Exibe os segmentos dos fornecedores cadastrados no sistema"
			};
			AddRelatorio(resourcePath26, relatorioVO26);
			#endregion

			#region 27 - Cadastros - Fornecedor - Tipo.frx

			var resourcePath27 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.27 - Cadastros - Fornecedor - Tipo.frx";
			// Second key-33 entry. Titulo Tipo duplicates report 8's, and Descricao Relatório de
			// Tipo names no owner either, so only the Id and the menu separate them.
			var relatorioVO27 = new RelatorioVO
			{
				Id = 27,
				Descricao = "Relatório de Tipo",
				Titulo = "Tipo",
				Path = "27.frx",
				Menu = Menus[33],
				Observacao = "Exibe os tipos de fornecedores cadastrados nos sistema"
			};
			AddRelatorio(resourcePath27, relatorioVO27);
			#endregion

			#region 28 - Cadastros - Municípios.frx
			// This resource name contains the accented í of Municípios, so a file named without
			// the accent would not match.
			var resourcePath28 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.28 - Cadastros - Municípios.frx";
			// Back to Menus key 167, which this entry shares with reports 1, 30, 43 and 10000.
			var relatorioVO28 = new RelatorioVO
			{
				Id = 28,
				Descricao = "Relatório de Municípios",
				Titulo = "Municípios",
				Path = "28.frx",
				Menu = Menus[167],
				Observacao = "Exibe os municípios cadastrados no sistema"
			};
			AddRelatorio(resourcePath28, relatorioVO28);
			#endregion

			#region 30 - Cadastros - Pessoa -  Fone Tipo.frx
			// Report numbers are not contiguous: 29, 31, 35 and others are never registered. A
			// lookup by one of those numbers finds nothing.
			var resourcePath30 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.30 - Cadastros - Pessoa -  Fone Tipo.frx";
			// Registered under key 167 like report 28. Descricao, Titulo and Observacao all say
			// Telefone, although the resource says Fone.
			var relatorioVO30 = new RelatorioVO
			{
				Id = 30,
				Descricao = "Relatório de Tipo de Telefone",
				Titulo = "Tipo de Telefone",
				Path = "30.frx",
				Menu = Menus[167],
				Observacao = "Exibe os tipos de telefones cadastrados no sistema"
			};
			AddRelatorio(resourcePath30, relatorioVO30);
			#endregion

			#region 32 - Cadastros - Pessoa - Pessoa Fisica.frx

			// Reports 32, 33, 34 and 44, and later 202 and 206, read Menus key 1.
			var resourcePath32 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.32 - Cadastros - Pessoa - Pessoa Fisica.frx";
			var relatorioVO32 = new RelatorioVO
			{
				Id = 32,
				Descricao = "Relatório de PF",
				Titulo = "Pessoa Física",
				Path = "32.frx",
				Menu = Menus[1],
				Observacao = "Exibe as pessoas físicas(clientes,fornecedores etc) cadastradas no sistema"
			};
			AddRelatorio(resourcePath32, relatorioVO32);
			#endregion

			#region 33 - Cadastros - Pessoa - Pessoa Juridica.frx

			var resourcePath33 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.33 - Cadastros - Pessoa - Pessoa Juridica.frx";
			// Descricao uses the abbreviation PJ while Titulo spells out Pessoa Jurídica. Key 1,
			// as for report 32.
			var relatorioVO33 = new RelatorioVO
			{
				Id = 33,
				Descricao = "Relatório de PJ",
				Titulo = "Pessoa Jurídica",
				Path = "33.frx",
				Menu = Menus[1],
				Observacao = "Exibe as pessoas jurídicas(clientes,fornecedores etc) cadastradas no sistema"
			};
			AddRelatorio(resourcePath33, relatorioVO33);
			#endregion

			#region 34 - Cadastros - Pessoa - Pessoa.frx

			var resourcePath34 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.34 - Cadastros - Pessoa - Pessoa.frx";
			// Third key-1 entry in a row. Its note has a semicolon inside parentheses and is
			// stored exactly as typed.
			var relatorioVO34 = new RelatorioVO
			{
				Id = 34,
				Descricao = "Relatório de PF e PJ",
				Titulo = "Pessoa Física e Jurídica",
				Path = "34.frx",
				Menu = Menus[1],
				Observacao = "Exibe todas as pessoas(físicas e jurídicas; clientes, fornecedores etc) cadastradas no sistema"
			};
			AddRelatorio(resourcePath34, relatorioVO34);
			#endregion

			#region 36 - Cadastros - Produto - Produto Familia.frx

			// Starts seven consecutive entries, 36 to 42, that all read Menus key 112. No report
			// 35 comes before it.
			var resourcePath36 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.36 - Cadastros - Produto - Produto Familia.frx";
			var relatorioVO36 = new RelatorioVO
			{
				Id = 36,
				Descricao = "Relatório Família de Produtos",
				Titulo = "Família",
				Path = "36.frx",
				Menu = Menus[112],
				Observacao = "Exibe as famílias de produtos cadastrados no sistema"
			};
			AddRelatorio(resourcePath36, relatorioVO36);
			#endregion

			#region 37 - Cadastros - Produto - Produto Grupo.frx

			var resourcePath37 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.37 - Cadastros - Produto - Produto Grupo.frx";
			// Key 112 again. Titulo keeps only Grupo, while Descricao adds de Produtos.
			var relatorioVO37 = new RelatorioVO
			{
				Id = 37,
				Descricao = "Relatório Grupo de Produtos",
				Titulo = "Grupo",
				Path = "37.frx",
				Menu = Menus[112],
				Observacao = "Exibe os grupos de produtos cadastrados no sistema"
			};
			AddRelatorio(resourcePath37, relatorioVO37);
			#endregion

			#region 38 - Cadastros - Produto - Produto Linha.frx

			var resourcePath38 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.38 - Cadastros - Produto - Produto Linha.frx";
			// Same key 112 and the same Descricao pattern, Relatório Linha de Produtos, as its
			// neighbours.
			var relatorioVO38 = new RelatorioVO
			{
				Id = 38,
				Descricao = "Relatório Linha de Produtos",
				Titulo = "Linha",
				Path = "38.frx",
				Menu = Menus[112],
				Observacao = "Exibe as linhas de produtos cadastrados no sistema"
			};
			AddRelatorio(resourcePath38, relatorioVO38);
			#endregion

			#region 39 - Cadastros - Produto - Produto Marca.frx

			var resourcePath39 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.39 - Cadastros - Produto - Produto Marca.frx";
			// Fourth of the seven key-112 product entries. The resource segment Produto Marca has
			// no accents to get wrong.
			var relatorioVO39 = new RelatorioVO
			{
				Id = 39,
				Descricao = "Relatório Marca de Produtos",
				Titulo = "Marca",
				Path = "39.frx",
				Menu = Menus[112],
				Observacao = "Exibe as marcas de produtos cadastrados no sistema"
			};
			AddRelatorio(resourcePath39, relatorioVO39);
			#endregion

			#region 40 - Cadastros - Produto - Produto Secao.frx

			// The resource spells Secao without cedilla or tilde, while Titulo spells Seção. Only
			// the resource string is matched against the file.
			var resourcePath40 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.40 - Cadastros - Produto - Produto Secao.frx";
			var relatorioVO40 = new RelatorioVO
			{
				Id = 40,
				Descricao = "Relatório Seção de Produtos",
				Titulo = "Seção",
				Path = "40.frx",
				Menu = Menus[112],
				Observacao = "Exibe as seções de produtos cadastrados no sistema"
			};
			AddRelatorio(resourcePath40, relatorioVO40);
			#endregion

			#region 41 - Cadastros - Produto - Produto SubGrupo.frx
			var resourcePath41 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.41 - Cadastros - Produto - Produto SubGrupo.frx";
			// As in report 14, the resource writes SubGrupo while the titles write Sub-Grupo.
			var relatorioVO41 = new RelatorioVO
			{
				Id = 41,
				Descricao = "Relatório Sub-Grupo de Produtos",
				Titulo = "Sub-Grupo",
				Path = "41.frx",
				Menu = Menus[112],
				Observacao = "Exibe os sub-grupos de produtos cadastrados no sistema"
			};
			AddRelatorio(resourcePath41, relatorioVO41);
			#endregion

			#region 42 - Cadastros - Produto - Produto Unidade.frx
			var resourcePath42 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.42 - Cadastros - Produto - Produto Unidade.frx";
			// Last key-112 entry. Titulo reads Unidade de Medida, although the resource says
			// Produto Unidade.
			var relatorioVO42 = new RelatorioVO
			{
				Id = 42,
				Descricao = "Relatório Unidade de Medida",
				Titulo = "Unidade de Medida",
				Path = "42.frx",
				Menu = Menus[112],
				Observacao = "Exibe as unidades de produtos cadastrados no sistema"
			};
			AddRelatorio(resourcePath42, relatorioVO42);
			#endregion

			#region 43 - Cadastros - UF.frx

			// Another key-167 entry, alongside reports 1, 28, 30 and 10000.
			var resourcePath43 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.43 - Cadastros - UF.frx";
			var relatorioVO43 = new RelatorioVO
			{
				Id = 43,
				Descricao = "Relatório de UF",
				Titulo = "UF",
				Path = "43.frx",
				Menu = Menus[167],
				Observacao = "Exibe a lista de Unidades Federativas cadastradas no sistema"
			};
			AddRelatorio(resourcePath43, relatorioVO43);
			#endregion

			#region 44 - Cadastros - Vendedor.frx
			var resourcePath44 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.44 - Cadastros - Vendedor.frx";
			// Reads key 1, like reports 32 to 34. The note contains a double space, kept as typed.
			var relatorioVO44 = new RelatorioVO
			{
				Id = 44,
				Descricao = "Relatório de Vendedor",
				Titulo = "Vendedor",
				Path = "44.frx",
				Menu = Menus[1],
				Observacao = "Exibe os Vendedores cadastrados  o sistema"
			};
			AddRelatorio(resourcePath44, relatorioVO44);
			#endregion

			#region 45 - Operacoes - Estoque - Saida Diversa de Estoque.frx

			// Menu is null here, so this report is attached to no menu. Such reports are reached
			// only through code that asks for them by number or name. Any code that reads Menu has
			// to handle null.
			var resourcePath45 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.45 - Operacoes - Estoque - Saida Diversa de Estoque.frx";
			// Saida is unaccented in every field here. Report 147, Saídas Diversas, is a separate
			// entry with its own Id and menu key 6.
			var relatorioVO45 = new RelatorioVO
			{
				Id = 45,
				Descricao = "Relatório de Saida Diversa de Estoque",
				Titulo = "Saida Diversa de Estoque",
				Path = "45.frx",
				Menu = null,
				Observacao = "Exibe as saidas diversas de estoque"
			};
			AddRelatorio(resourcePath45, relatorioVO45);
			#endregion

			#region 46 - Operacoes - Financeiro - Analitico Centro Custo.frx
			var resourcePath46 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.46 - Operacoes - Financeiro - Analitico Centro Custo.frx";
			// Menus key 3 is read here and again for reports 56, 61, 86, 132, 140, 158, 159, 194
			// and 215 to 218.
			var relatorioVO46 = new RelatorioVO
			{
				Id = 46,
				Descricao = "Rel. Analítico Mov. por Centro Custo",
				Titulo = "Analítico Centro de Custo",
				Path = "46.frx",
				Menu = Menus[3],
				Observacao = "Exibe os centros de custos de operações financeiras cadastrados no sistema"
			};
			AddRelatorio(resourcePath46, relatorioVO46);
			#endregion

			#region 47 - Operacoes - Financeiro - Autorizacao Central de Credito.frx
			var resourcePath47 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.47 - Operacoes - Financeiro - Autorizacao Central de Credito.frx";
			// The only entry that reads Menus key 232.
			var relatorioVO47 = new RelatorioVO
			{
				Id = 47,
				Descricao = "Rel. Autorização Central de Crédito",
				Titulo = "Autorização Central de Crédito",
				Path = "47.frx",
				Menu = Menus[232],
				Observacao = "Exibe as operações de autorização de crédito cedidas aos credenciados por médicos, clínicas, farmácias etc."
			};
			AddRelatorio(resourcePath47, relatorioVO47);
			#endregion

			#region 48 - Operacoes - Financeiro - Conta Bancaria - Movimentacao.frx
			var resourcePath48 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.48 - Operacoes - Financeiro - Conta Bancaria - Movimentacao.frx";
			// Key 225 is shared only with report 130. Descricao is the abbreviated form and Titulo
			// the full one.
			var relatorioVO48 = new RelatorioVO
			{
				Id = 48,
				Descricao = "Rel. de Mov. Conta Bancária",
				Titulo = "Movimentação de Conta Bancária",
				Path = "48.frx",
				Menu = Menus[225],
				Observacao = "Exibe os valores e informações complementares das movimentações realizadas nas contas bancárias"
			};
			AddRelatorio(resourcePath48, relatorioVO48);
			#endregion

			#region 49 - Operacoes - Financeiro - Contas a Pagar .frx
			// The resource name keeps a space before ".frx", and the embedded file must be named
			// the same way.
			var resourcePath49 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.49 - Operacoes - Financeiro - Contas a Pagar .frx";
			// Titulo ends with a space, Contas à Pagar followed by a blank, and is stored that
			// way. Menus key 220 is shared with reports 91, 178, 181 and later payables entries.
			var relatorioVO49 = new RelatorioVO
			{
				Id = 49,
				Descricao = "Relatório de Contas à Pagar",
				Titulo = "Contas à Pagar ",
				Path = "49.frx",
				Menu = Menus[220],
				Observacao = "Exibe os valores totais a pagar agrupados por mês de vencimento"
			};
			AddRelatorio(resourcePath49, relatorioVO49);
			#endregion

			#region 50 - Operacoes - Financeiro - Contas a Receber - Cobranca.frx
			var resourcePath50 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.50 - Operacoes - Financeiro - Contas a Receber - Cobranca.frx";
			// Key 193, the most used menu key in this method. It also serves reports 51, 52, 54,
			// 55, 60, 62 and many later receivables entries.
			var relatorioVO50 = new RelatorioVO
			{
				Id = 50,
				Descricao = "Relatório Contas à Receber Cobrança",
				Titulo = "Contas à Receber - Cobrança",
				Path = "50.frx",
				Menu = Menus[193],
				Observacao = "Exibe todos documentos de contas a receber em aberto, agrupados por cliente"
			};
			AddRelatorio(resourcePath50, relatorioVO50);
			#endregion

			#region 51 - Operacoes - Financeiro - Contas a Receber - Comissao - Regiao.frx
			var resourcePath51 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.51 - Operacoes - Financeiro - Contas a Receber - Comissao - Regiao.frx";
			// Descricao shortens Relatório to Rel., while Titulo drops the prefix entirely. Key
			// 193.
			var relatorioVO51 = new RelatorioVO
			{
				Id = 51,
				Descricao = "Rel. Contas à Receber Comissão - Região",
				Titulo = "Contas à Receber Comissão - Região",
				Path = "51.frx",
				Menu = Menus[193],
				Observacao = "Exibe os documentos de contas a receber liquidados e o valor da comissão gerada de acordo com a porcentagem de cada região"
			};
			AddRelatorio(resourcePath51, relatorioVO51);
			#endregion

			#region 52 - Operacoes - Financeiro - Contas a Receber - Comissao - Rota.frx
			var resourcePath52 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.52 - Operacoes - Financeiro - Contas a Receber - Comissao - Rota.frx";
			// Descricao here has no space after Rel., unlike report 51. The text is stored as
			// typed.
			var relatorioVO52 = new RelatorioVO
			{
				Id = 52,
				Descricao = "Rel.Contas à Receber Comissão - Rota",
				Titulo = "Contas à Receber Comissão - Rota",
				Path = "52.frx",
				Menu = Menus[193],
				Observacao = "Exibe os documentos de contas a receber liquidados e o valor da comissão gerada de acordo com a porcentagem de cada rota"
			};
			AddRelatorio(resourcePath52, relatorioVO52);
			#endregion

			#region 54 - Operacoes - Financeiro - Contas a Receber Analitico Mes e Ano.frx
			// No report 53 is registered, so this entry follows 52 directly. The resource says
			// Analitico while Descricao and Titulo say Sintético.
			var resourcePath54 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.54 - Operacoes - Financeiro - Contas a Receber Analitico Mes e Ano.frx";
			var relatorioVO54 = new RelatorioVO
			{
				Id = 54,
				Descricao = "Relatório Sintético Contas a Receber Mês e Ano",
				Titulo = "Relatório Sintético Contas a Receber Mês e Ano",
				Path = "54.frx",
				Menu = Menus[193],
				Observacao = "Exibe os valores totais a receber agrupados por mês de vencimento"
			};
			AddRelatorio(resourcePath54, relatorioVO54);
			#endregion

			#region 55 - Operacoes - Financeiro - Grafico - Documentos Recebidos.frx
			// Key 193. The resource segment Grafico and the Titulo Gráfico differ only by the
			// accent.
			var resourcePath55 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.55 - Operacoes - Financeiro - Grafico - Documentos Recebidos.frx";
			var relatorioVO55 = new RelatorioVO
			{
				Id = 55,
				Descricao = "Gráfico - Documentos Recebidos",
				Titulo = "Gráfico de Documentos Recebidos",
				Path = "55.frx",
				Menu = Menus[193],
				Observacao = "Gráfico de documentos liquidados agrupados por mês e ano"
			};
			AddRelatorio(resourcePath55, relatorioVO55);
			#endregion

			#region 56 - Operacoes - Financeiro - Balancete Centro de Custo.frx
			// Another key-3 entry; reports 46 and 61 sit on the same menu.
			var resourcePath56 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.56 - Operacoes - Financeiro - Balancete Centro de Custo.frx";
			var relatorioVO56 = new RelatorioVO
			{
				Id = 56,
				Descricao = "Rel. Balancete Centro de Custo",
				Titulo = "Balancete Centro de Custo",
				Path = "56.frx",
				Menu = Menus[3],
				Observacao = "Exibe os valores de crédito e débito das movimentações de registradoras, tesourarias e contas bancárias agrupados por centro de custo"
			};
			AddRelatorio(resourcePath56, relatorioVO56);
			#endregion

			#region 57 - Operacoes - Financeiro - Registradora - Movimentacao.frx

			// Menus key 192 is read here and by reports 127, 131, 164 and 259.
			var resourcePath57 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.57 - Operacoes - Financeiro - Registradora - Movimentacao.frx";
			var relatorioVO57 = new RelatorioVO
			{
				Id = 57,
				Descricao = "Rel. de Movimentação Registradora",
				Titulo = "Movimentação de Registradora",
				Path = "57.frx",
				Menu = Menus[192],
				Observacao = "Exibe os valores de crédito e débito das movimentações em espécies de registradoras, agrupadas por registradora e abertura."
			};
			AddRelatorio(resourcePath57, relatorioVO57);
			#endregion

			#region 58 - Operacoes - Financeiro - Tesouraria - Movimentacao.frx

			// Key 218 is shared with reports 126 and 129. The note writes movimentaçoes without
			// the tilde and is stored as typed.
			var resourcePath58 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.58 - Operacoes - Financeiro - Tesouraria - Movimentacao.frx";
			var relatorioVO58 = new RelatorioVO
			{
				Id = 58,
				Descricao = "Rel. Movimentação Tesouraria",
				Titulo = "Movimentação de Tesouraria",
				Path = "58.frx",
				Menu = Menus[218],
				Observacao = "Exibe os valores de crédito e débito das movimentaçoes de tesouraria"
			};
			AddRelatorio(resourcePath58, relatorioVO58);
			#endregion

			#region 59 - Cadastros - Financeiro - Cedente.frx

			// Numbered after the operation reports, but its menu key 62 matches reports 10 and 16,
			// so it appears with them.
			var resourcePath59 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.59 - Cadastros - Financeiro - Cedente.frx";
			var relatorioVO59 = new RelatorioVO
			{
				Id = 59,
				Descricao = "Relatório de Cedente",
				Titulo = "Cedente",
				Path = "59.frx",
				Menu = Menus[62],
				Observacao = "Exibe as informações de cedente, assim como o número da conta e o banco ao qual ele referencia"
			};
			AddRelatorio(resourcePath59, relatorioVO59);
			#endregion

			#region 60 - Operacoes - Financeiro - Contas a Receber - Regiao.frx

			// Key 193. The resource segment Regiao and the titles' Região differ only by the
			// accent.
			var resourcePath60 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.60 - Operacoes - Financeiro - Contas a Receber - Regiao.frx";
			var relatorioVO60 = new RelatorioVO
			{
				Id = 60,
				Descricao = "Relatório Contas Receber - Região",
				Titulo = "Contas Receber - Região",
				Path = "60.frx",
				Menu = Menus[193],
				Observacao = "Exibe a soma dos documentos a receber vencidos e a vencer, agrupados por região"
			};
			AddRelatorio(resourcePath60, relatorioVO60);
			#endregion

			#region 61 - Operacoes - Financeiro - Resumo de Saldos.frx
			// Key 3. Descricao and Titulo differ only by the Relatório prefix.
			var resourcePath61 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.61 - Operacoes - Financeiro - Resumo de Saldos.frx";
			var relatorioVO61 = new RelatorioVO
			{
				Id = 61,
				Descricao = "Relatório Movimentações - Resumo de Saldos",
				Titulo = "Movimentações - Resumo de Saldos",
				Path = "61.frx",
				Menu = Menus[3],
				Observacao = "Exibe as movimentações de registradoras, tesourarias e contas bancárias"
			};
			AddRelatorio(resourcePath61, relatorioVO61);
			#endregion

			#region 62 - Financeiro  - Boleto Carne.frx
			// The double space in "Financeiro  - Boleto" is part of the resource name and has to
			// match the embedded file exactly.
			var resourcePath62 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.62 - Financeiro  - Boleto Carne.frx";
			// Key 193. Like report 67, the resource has no Operacoes segment and starts at
			// Financeiro.
			var relatorioVO62 = new RelatorioVO
			{
				Id = 62,
				Descricao = "Relatório de Carnes de Boletos",
				Titulo = "Boletos - Carnes",
				Path = "62.frx",
				Menu = Menus[193],
				Observacao = "Boletos de documentos a receber em aberto"
			};
			AddRelatorio(resourcePath62, relatorioVO62);
			#endregion

			#region 63 - Operacoes - Nota Fiscal - DANFE.frx
			var resourcePath63 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.63 - Operacoes - Nota Fiscal - DANFE.frx";
			// Menus key 264 is shared only with report 66. Observacao is set to an empty string
			// rather than left unset.
			var relatorioVO63 = new RelatorioVO
			{
				Id = 63,
				Descricao = "DANFE",
				Titulo = "DANFE",
				Path = "63.frx",
				Menu = Menus[264],
				Observacao = "",
			};
			AddRelatorio(resourcePath63, relatorioVO63);
			#endregion

			#region 64 - Operacoes - Atendimento - DAV.frx
			// DAV, and the other entries that leave Menu null, are printed from operational
			// screens and never listed under a menu.
			var resourcePath64 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.64 - Operacoes - Atendimento - DAV.frx";
			// Descricao and Titulo are both the bare acronym DAV, and Observacao is the empty
			// string.
			var relatorioVO64 = new RelatorioVO
			{
				Id = 64,
				Descricao = "DAV",
				Titulo = "DAV",
				Path = "64.frx",
				Menu = null,
				Observacao = "",
			};
			AddRelatorio(resourcePath64, relatorioVO64);
			#endregion

			#region 65 - Operacoes - Venda - Pedido de Venda.frx
			var resourcePath65 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.65 - Operacoes - Venda - Pedido de Venda.frx";
			// Pedido de Venda appears in the resource, Descricao and Titulo alike. Menu is null
			// and the note is empty, as for report 64.
			var relatorioVO65 = new RelatorioVO
			{
				Id = 65,
				Descricao = "Pedido de Venda",
				Titulo = "Pedido de Venda",
				Path = "65.frx",
				Menu = null,
				Observacao = "",
			};
			AddRelatorio(resourcePath65, relatorioVO65);
			#endregion

			#region 66 - Operacoes - Nota Fiscal - DANFE NFCe.frx
			var resourcePath66 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.66 - Operacoes - Nota Fiscal - DANFE NFCe.frx";
			// Second and last key-264 entry, paired with report 63, and likewise given an empty
			// note.
			var relatorioVO66 = new RelatorioVO
			{
				Id = 66,
				Descricao = "DANFE NFCe",
				Titulo = "DANFE NFCe",
				Path = "66.frx",
				Menu = Menus[264],
				Observacao = "",
			};
			AddRelatorio(resourcePath66, relatorioVO66);
			#endregion

			#region 67 - Financeiro - Contas a Receber - Cobranca - Convenio e Credenciado.frx
			var resourcePath67 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.67 - Financeiro - Contas a Receber - Cobranca - Convenio e Credenciado.frx";
			// Key 193. The resource starts at Financeiro with no Operacoes segment, like report
			// 62.
			var relatorioVO67 = new RelatorioVO
			{
				Id = 67,
				Descricao = "Cobrança - Convênio/Credenciado",
				Titulo = "Cobrança - Convênio/Credenciado",
				Path = "67.frx",
				Menu = Menus[193],
				Observacao = "Exibe os documentos a receber em aberto derivados de operações de autorização de crédito"
			};
			AddRelatorio(resourcePath67, relatorioVO67);
			#endregion

			#region 68 - Consultas - Produto - Estoque.frx
			var resourcePath68 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.68 - Consultas - Produto - Estoque.frx";
			// Descricao ends with a trailing space that Titulo does not have. Menus key 6 is
			// shared with many stock and product reports, among them 69, 77 and 84.
			var relatorioVO68 = new RelatorioVO
			{
				Id = 68,
				Descricao = "Relatório de Estoque ",
				Titulo = "Relatório de Estoque",
				Path = "68.frx",
				Menu = Menus[6],
				Observacao = "Exibe as informações pertinentes ao produto, agrupado por grupo"
			};
			AddRelatorio(resourcePath68, relatorioVO68);
			#endregion

			#region 69 - Consultas - Produto - Estoque - KARDEX.frx
			var resourcePath69 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.69 - Consultas - Produto - Estoque - KARDEX.frx";
			// Key 6. KARDEX is in capitals in every field, so the resource must use the same case.
			var relatorioVO69 = new RelatorioVO
			{
				Id = 69,
				Descricao = "KARDEX Cronológico",
				Titulo = "KARDEX Cronológico",
				Path = "69.frx",
				Menu = Menus[6],
				Observacao = "Exibe todos registros de entradas, saídas e o estoque atual do produto selecionado"
			};
			AddRelatorio(resourcePath69, relatorioVO69);
			#endregion

			#region 70 - Operacoes - Venda - Vendas Diarias.frx
			var resourcePath70 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.70 - Operacoes - Venda - Vendas Diarias.frx";
			// Menus key 4 is read here for the first time. It later becomes the second most used
			// key, after 193, covering most sales reports up to 275.
			var relatorioVO70 = new RelatorioVO
			{
				Id = 70,
				Descricao = "Vendas Diárias",
				Titulo = "Vendas Diárias",
				Path = "70.frx",
				Menu = Menus[4],
				Observacao = "Exibe todas as vendas realizadas e informações pertinentes a mesma"
			};
			AddRelatorio(resourcePath70, relatorioVO70);
			#endregion

			#region 71 - Operacoes - Financeiro - Contas a Receber - Recebimentos por Tipo de Documento.frx
			var resourcePath71 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.71 - Operacoes - Financeiro - Contas a Receber - Recebimentos por Tipo de Documento.frx";
			// Descricao says Diarios, a word that neither Titulo nor the resource name contains;
			// the three fields are independent.
			var relatorioVO71 = new RelatorioVO
			{
				Id = 71,
				Descricao = "Recebimentos Diarios por Tipo de Documento",
				Titulo = "Recebimentos por Tipo de Documento",
				Path = "71.frx",
				Menu = Menus[193],
				Observacao = "Exibe soma total de recebimentos de documentos a receber agrupado por tipo de documento"
			};
			AddRelatorio(resourcePath71, relatorioVO71);
			#endregion

			#region 72 - Operacoes - Financeiro - Contas a Receber - Recebimentos Detalhados.frx
			var resourcePath72 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.72 - Operacoes - Financeiro - Contas a Receber - Recebimentos Detalhados.frx";
			// The note ends with a trailing space, stored as typed. Key 193.
			var relatorioVO72 = new RelatorioVO
			{
				Id = 72,
				Descricao = "Recebimentos por Tipo de Documento Detalhado",
				Titulo = "Recebimentos por Tipo de Documento Detalhado",
				Path = "72.frx",
				Menu = Menus[193],
				Observacao = "Exibe os documentos recebidos de contas a receber e informações pertinentes a mesma "
			};
			AddRelatorio(resourcePath72, relatorioVO72);
			#endregion

			#region 74 - Operacoes - Venda - Vendas Faturamento Detalhado.frx
			var resourcePath74 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.74 - Operacoes - Venda - Vendas Faturamento Detalhado.frx";
			// Report 73 is never registered, so this entry follows 72. Key 4, as for report 70.
			var relatorioVO74 = new RelatorioVO
			{
				Id = 74,
				Descricao = "Vendas - Faturamento Detalhado",
				Titulo = "Vendas - Faturamento Detalhado",
				Path = "74.frx",
				Menu = Menus[4],
				Observacao = "Exibe o faturamento das vendas realizadas, subdividindo o valor total aos tipos de pagamentos utilizados."
			};
			AddRelatorio(resourcePath74, relatorioVO74);
			#endregion

			#region 75 - Operacoes - Venda - Vendas por Tipo de Pagamento.frx
			var resourcePath75 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.75 - Operacoes - Venda - Vendas por Tipo de Pagamento.frx";
			// Key 4. Descricao and Titulo are identical, as they are in most entries from here on.
			var relatorioVO75 = new RelatorioVO
			{
				Id = 75,
				Descricao = "Vendas por Tipo de Pagamento",
				Titulo = "Vendas por Tipo de Pagamento",
				Path = "75.frx",
				Menu = Menus[4],
				Observacao = "Exibe informações pertinentes as vendas agrupadas por tipo de pagamento"
			};
			AddRelatorio(resourcePath75, relatorioVO75);
			#endregion

			#region 76 - Operacoes - Nota Fiscal - Nota Fiscal Propria Por Estado.frx
			var resourcePath76 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.76 - Operacoes - Nota Fiscal - Nota Fiscal Propria Por Estado.frx";
			// Menus key 7 is read here for the first time. Later it serves most of the fiscal-book
			// and SPED entries, such as 80 to 83, 95 and 101 to 106.
			var relatorioVO76 = new RelatorioVO
			{
				Id = 76,
				Descricao = "Nota Fiscal Própria por Estado",
				Titulo = "Nota Fiscal Própria por Estado",
				Path = "76.frx",
				Menu = Menus[7],
				Observacao = "Exibe informações pertinentes a Nota Fiscal Própria"
			};
			AddRelatorio(resourcePath76, relatorioVO76);
			#endregion

			#region 77 - Operacoes - Estoque - Produtos Não Movimentados.frx
			var resourcePath77 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.77 - Operacoes - Estoque - Produtos Não Movimentados.frx";
			// The resource name holds the accented ã of Não, so a file named without the accent
			// would not match.
			var relatorioVO77 = new RelatorioVO
			{
				Id = 77,
				Descricao = "Produtos Não Movimentados",
				Titulo = "Produtos Não Movimentados",
				Path = "77.frx",
				Menu = Menus[6],
				Observacao = "Exibe os produtos não vendidos nos últimos dias onde a quantidade de dias é definido pelo parâmetro"
			};
			AddRelatorio(resourcePath77, relatorioVO77);
			#endregion

			#region 78 - Operacoes - Financeiro - Contas a Receber - Recebimento Pos Baixa.frx

			var resourcePath78 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.78 - Operacoes - Financeiro - Contas a Receber - Recebimento Pos Baixa.frx";
			// Menu is null and Observacao is not set, so the note keeps the RelatorioVO default,
			// as in report 16.
			var relatorioVO78 = new RelatorioVO
			{
				Id = 78,
				Descricao = "Recebimento Pós Baixa",
				Titulo = "Recebimento Pós Baixa",
				Path = "78.frx",
				Menu = null,
			};
			AddRelatorio(resourcePath78, relatorioVO78);
			#endregion

			#region 80 - Operacoes - Nota Fiscal - Custo das Mercadorias Vendidas (CMV).frx
			var resourcePath80 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.80 - Operacoes - Nota Fiscal - Custo das Mercadorias Vendidas (CMV).frx";
			// No report 79 is registered. The parentheses in the resource name are part of the
			// name and have to be in the embedded file name too.
			var relatorioVO80 = new RelatorioVO
			{
				Id = 80,
				Descricao = "Custo das Mercadorias Vendidas (CMV)",
				Titulo = "Custo das Mercadorias Vendidas (CMV)",
				Path = "80.frx",
				Menu = Menus[7],
				Observacao = "Exibe o custo das mercadorias vendidas (CMV) das notas fiscais dos fornecedores no período selecionado."
			};
			AddRelatorio(resourcePath80, relatorioVO80);
			#endregion

			#region 81 - Operacoes - Nota Fiscal - Nota Fiscal Fornecedor Por CFOP.frx
			var resourcePath81 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.81 - Operacoes - Nota Fiscal - Nota Fiscal Fornecedor Por CFOP.frx";
			// Key 7, shared with reports 76 and 82. CFOP is in capitals in the resource and the
			// titles, but the note writes Cfop.
			var relatorioVO81 = new RelatorioVO
			{
				Id = 81,
				Descricao = "Nota Fiscal Fornecedor por CFOP",
				Titulo = "Nota Fiscal Fornecedor por CFOP",
				Path = "81.frx",
				Menu = Menus[7],
				Observacao = "Exibe a soma dos valores pertinentes a nota fiscal fornecedor agrupadas por Cfop"
			};
			AddRelatorio(resourcePath81, relatorioVO81);
			#endregion

			#region 82 - Operacoes - Nota Fiscal - Nota Fiscal Por Fornecedor Detalhada.frx
			var resourcePath82 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.82 - Operacoes - Nota Fiscal - Nota Fiscal Por Fornecedor Detalhada.frx";
			// Key 7. The resource, Descricao and Titulo all read Nota Fiscal Por Fornecedor
			// Detalhada.
			var relatorioVO82 = new RelatorioVO
			{
				Id = 82,
				Descricao = "Nota Fiscal Por Fornecedor Detalhada",
				Titulo = "Nota Fiscal Por Fornecedor Detalhada",
				Path = "82.frx",
				Menu = Menus[7],
				Observacao = "Exibe todas as notas fiscais e informações provenientes a ela agrupadas por fornecedores"
			};
			AddRelatorio(resourcePath82, relatorioVO82);
			#endregion

			#region 83 - Operacoes - Nota Fiscal - Nota Fiscal Por Fornecedor.frx
			var resourcePath83 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.83 - Operacoes - Nota Fiscal - Nota Fiscal Por Fornecedor.frx";
			// Key 7. Its name differs from report 82's only by the missing Detalhada suffix, so
			// the two resource names stay distinct.
			var relatorioVO83 = new RelatorioVO
			{
				Id = 83,
				Descricao = "Nota Fiscal Por Fornecedor",
				Titulo = "Nota Fiscal Por Fornecedor",
				Path = "83.frx",
				Menu = Menus[7],
				Observacao = "Exibe as notas fiscais por fornecedor e informações pertinentes a ela"
			};
			AddRelatorio(resourcePath83, relatorioVO83);
			#endregion

			#region 84 - Consultas - Produto - Inventario por Grupo.frx
			var resourcePath84 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.84 - Consultas - Produto - Inventario por Grupo.frx";
			// Key 6. Inventario is unaccented in the resource and written Inventário in the
			// titles.
			var relatorioVO84 = new RelatorioVO
			{
				Id = 84,
				Descricao = "Inventário por Grupo",
				Titulo = "Inventário por Grupo",
				Path = "84.frx",
				Menu = Menus[6],
				Observacao = "Exibe o estoque do produto separada por grupo no período informado"
			};
			AddRelatorio(resourcePath84, relatorioVO84);
			#endregion

			#region 85 - Operacoes - Venda - Resumo de Vendas.frx

			// Key 4. Its resource Resumo de Vendas is distinct from report 141's Resumo Vendas e
			// Recebimento.
			var resourcePath85 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.85 - Operacoes - Venda - Resumo de Vendas.frx";
			var relatorioVO85 = new RelatorioVO
			{
				Id = 85,
				Descricao = "Resumo de Vendas",
				Titulo = "Resumo de Vendas",
				Path = "85.frx",
				Menu = Menus[4],
				Observacao = "Exibe informações pertinentes a vendas"
			};
			AddRelatorio(resourcePath85, relatorioVO85);
			#endregion

			#region 86 - Operacoes - Financeiro - Resumo Financeiro.frx
			// Key 3. The note is stored without a closing period.
			var resourcePath86 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.86 - Operacoes - Financeiro - Resumo Financeiro.frx";
			var relatorioVO86 = new RelatorioVO
			{
				Id = 86,
				Descricao = "Resumo Financeiro",
				Titulo = "Resumo Financeiro",
				Path = "86.frx",
				Menu = Menus[3],
				Observacao = "Exibe informações de financeiro C.R. e C.P"
			};
			AddRelatorio(resourcePath86, relatorioVO86);
			#endregion

			#region 87 - Operacoes - Financeiro - Analitico de Contas Receber por Cliente.frx
			var resourcePath87 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.87 - Operacoes - Financeiro - Analitico de Contas Receber por Cliente.frx";
			// Key 193. The resource omits the à that Descricao has and writes Contas Receber.
			var relatorioVO87 = new RelatorioVO
			{
				Id = 87,
				Descricao = "Analítico de Contas à Receber por Cliente",
				Titulo = "Analítico de Contas à Receber por Cliente",
				Path = "87.frx",
				Menu = Menus[193],
				Observacao = "Exibe a soma total dos valores a receber por cliente"
			};
			AddRelatorio(resourcePath87, relatorioVO87);
			#endregion

			#region 88 - Operacoes - Financeiro - Contas a Receber - Acompanhamento Juros.frx
			var resourcePath88 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.88 - Operacoes - Financeiro - Contas a Receber - Acompanhamento Juros.frx";
			// Key 193. The resource says Acompanhamento Juros, while Descricao says Analítico de
			// Contas à Receber Juros.
			var relatorioVO88 = new RelatorioVO
			{
				Id = 88,
				Descricao = "Analítico de Contas à Receber Juros",
				Titulo = "Analítico de Contas à Receber Juros",
				Path = "88.frx",
				Menu = Menus[193],
				Observacao = "Exibe o juros real(Juro R.) do documento e o juros pago(Juros C.) pelo cliente, visando informar possíveis descontos nos juros em pagamentos de documentos atrasados"
			};
			AddRelatorio(resourcePath88, relatorioVO88);
			#endregion

			#region 89 - Operacoes - Venda - Vendas Por Mes.frx

			var resourcePath89 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.89 - Operacoes - Venda - Vendas Por Mes.frx";
			// Descricao writes mes in lower case and without the accent, while Titulo writes Mês.
			// Both are stored as typed.
			var relatorioVO89 = new RelatorioVO
			{
				Id = 89,
				Descricao = "Vendas por mes",
				Titulo = "Vendas por Mês",
				Path = "89.frx",
				Menu = Menus[4],
				Observacao = "Exibe a quantidade vendida dos produtos em cada mês nos últimos seis meses"
			};
			AddRelatorio(resourcePath89, relatorioVO89);
			#endregion

			#region 90 - Consultas - Vendas - Curva ABC Clientes.frx
			var resourcePath90 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.90 - Consultas - Vendas - Curva ABC Clientes.frx";
			// The resource segment is Consultas - Vendas, yet the menu key is 4, the same as the
			// Operacoes - Venda entries.
			var relatorioVO90 = new RelatorioVO
			{
				Id = 90,
				Descricao = "Vendas Curva ABC Clientes",
				Titulo = "Vendas Curva ABC Clientes",
				Path = "90.frx",
				Menu = Menus[4],
				Observacao = "Exibe a curva ABC do consumo de cada cliente"
			};
			AddRelatorio(resourcePath90, relatorioVO90);
			#endregion

			#region 91 - Operacoes - Financeiro - Contas a Pagar - Analitico - Fornecedores.frx
			var resourcePath91 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.91 - Operacoes - Financeiro - Contas a Pagar - Analitico - Fornecedores.frx";
			// The note begins with a space and holds several CR LF pairs, so it breaks into lines.
			// Descricao ends with a space. Key 220.
			var relatorioVO91 = new RelatorioVO
			{
				Id = 91,
				Descricao = "Analítico Contas Pagar Fornecedores ",
				Titulo = "Analítico Contas Pagar Fornecedores",
				Path = "91.frx",
				Menu = Menus[220],
				Observacao = " Analítico Mensal: Exibe a soma das contas a pagar liquidadas, agrupadas pelo mês da data de pagamento. Caso não informado a Data A. Mensal, será considerado a data atual.\r\nAnalítico Fornecedor: Exibe os valores em aberto vencidos e a vencer agrupados por fornecedor.\r\nFiltros Correspondentes: \r\nAnalítico Mensal(Data A. Mensal,Pessoa Fornec.)\r\nAnalítico Fornecedor(Data Emissão I., Data Emissão F.,Pessoa Fornec.)\r\n"
			};
			AddRelatorio(resourcePath91, relatorioVO91);
			#endregion

			#region 92 - Consultas - Produto - Sugestao Estoque.frx

			var resourcePath92 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.92 - Consultas - Produto - Sugestao Estoque.frx";
			// Key 6. The (+) and (-) in the note are plain text.
			var relatorioVO92 = new RelatorioVO
			{
				Id = 92,
				Descricao = "Sugestão Estoque",
				Titulo = "Sugestão Estoque",
				Path = "92.frx",
				Menu = Menus[6],
				Observacao = "Sugere a quantidade de produtos a comprar(+) ou a vender(-) para manter o estoque do produto com quantidade igual ao estoque mínimo"
			};
			AddRelatorio(resourcePath92, relatorioVO92);
			#endregion

			#region 93 - Consultas - Produto - Ranking Mais Vendidos.frx
			var resourcePath93 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.93 - Consultas - Produto - Ranking Mais Vendidos.frx";
			// The note holds a CR LF pair followed by a space, so its second line starts with one
			// blank.
			var relatorioVO93 = new RelatorioVO
			{
				Id = 93,
				Descricao = "Ranking Produtos Mais Vendidos",
				Titulo = "Ranking Produtos Mais Vendidos",
				Path = "93.frx",
				Menu = Menus[6],
				Observacao = "Exibe informações sobre os produtos mais vendidos ordenado por quantidade de venda decrescentemente.\r\n O filtro 'Menor Venda' exibe os menos vendidos ordenado pelo mesmo critério"
			};
			AddRelatorio(resourcePath93, relatorioVO93);
			#endregion

			#region 94 - Consultas - Produto - Curva ABC Vendas - Quantidade.frx
			var resourcePath94 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.94 - Consultas - Produto - Curva ABC Vendas - Quantidade.frx";
			// The resource is under Consultas - Produto, but the menu key is 4. Report 272, the
			// value counterpart, uses the same key.
			var relatorioVO94 = new RelatorioVO
			{
				Id = 94,
				Descricao = "Vendas Curva ABC Produtos - Quantidade",
				Titulo = "Vendas Curva ABC Produtos - Quantidade",
				Path = "94.frx",
				Menu = Menus[4],
				Observacao = "Exibe a curva ABC da quantidade de vendas dos produtos"
			};
			AddRelatorio(resourcePath94, relatorioVO94);
			#endregion

			#region 95 - Operacoes -Nota Fiscal - Registro Apuracao ICMS Modelo P9.frx
			// The resource reads Operacoes -Nota Fiscal, with no space after the hyphen. That
			// exact spelling is needed to match the file.
			var resourcePath95 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.95 - Operacoes -Nota Fiscal - Registro Apuracao ICMS Modelo P9.frx";
			var relatorioVO95 = new RelatorioVO
			{
				Id = 95,
				Descricao = "Registro Apuracao ICMS Modelo P9",
				Titulo = "Registro Apuracao ICMS Modelo P9",
				Path = "95.frx",
				Menu = Menus[7],
				Observacao = "Este relatório emite a guia dos registros de apuração de ICMS, sob o modelo P9."
			};
			AddRelatorio(resourcePath95, relatorioVO95);
			#endregion

			#region 96 - Operacoes - Atendimento - Abastecimento - LMC.frx
			var resourcePath96 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.96 - Operacoes - Atendimento - Abastecimento - LMC.frx";
			// Menus key 362 is read here and by reports 99 and 185.
			var relatorioVO96 = new RelatorioVO
			{
				Id = 96,
				Descricao = "Livro Movimentacao Combustivel LMC",
				Titulo = "Livro Movimentacao Combustivel LMC",
				Path = "96.frx",
				Menu = Menus[362],
				Observacao = "Livro de Movimentações de Combustível. Documento de registro de entrada e saída de todos os combustíveis comercializados"
			};
			AddRelatorio(resourcePath96, relatorioVO96);
			#endregion

			#region 97 - Operacoes - EFD - MapaResumo.frx

			// Key 7, although the resource segment is EFD rather than Nota Fiscal.
			var resourcePath97 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.97 - Operacoes - EFD - MapaResumo.frx";
			var relatorioVO97 = new RelatorioVO
			{
				Id = 97,
				Descricao = "Mapa Resumo",
				Titulo = "Mapa Resumo",
				Path = "97.frx",
				Menu = Menus[7],
				Observacao = "Registro das operações e prestações que passaram pelo ECF."
			};
			AddRelatorio(resourcePath97, relatorioVO97);
			#endregion

			#region 98 - Operacoes - Financeiro - Contas a Receber - Recebimentos por Credenciado.frx
			// Key 193. It shares the Recebimentos Diarios por Tipo de Documento wording with
			// report 71, and the Credenciado suffix tells them apart.
			var resourcePath98 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.98 - Operacoes - Financeiro - Contas a Receber - Recebimentos por Credenciado.frx";
			var relatorioVO98 = new RelatorioVO
			{
				Id = 98,
				Descricao = "Recebimentos Diarios por Tipo de Documento - Credenciado",
				Titulo = "Recebimentos por Tipo de Documento - Credenciado",
				Path = "98.frx",
				Menu = Menus[193],
				Observacao = "Valor total de documentos a receber por credenciado"
			};
			AddRelatorio(resourcePath98, relatorioVO98);
			#endregion

			#region 99 - Operacoes - Atendimento - Abastecimento - Afericao.frx

			// Key 362. The resource says Afericao while the titles say Encerrantes, so searching
			// by one word will not find the other.
			var resourcePath99 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.99 - Operacoes - Atendimento - Abastecimento - Afericao.frx";
			var relatorioVO99 = new RelatorioVO
			{
				Id = 99,
				Descricao = "Relatório de Encerrantes",
				Titulo = "Relatório de Encerrantes",
				Path = "99.frx",
				Menu = Menus[362],
				Observacao = "Exibe os encerrantes iniciais, finais e o volume de venda de cada bico que operou"
			};
			AddRelatorio(resourcePath99, relatorioVO99);
			#endregion

			#region 100 - Operacoes - Venda - Grafico Vendas de Produtos.frx

			// The first three-digit Id, so Path becomes 100.frx and the resource prefix 100. Key
			// 4.
			var resourcePath100 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.100 - Operacoes - Venda - Grafico Vendas de Produtos.frx";
			var relatorioVO100 = new RelatorioVO
			{
				Id = 100,
				Descricao = "Gráfico Vendas de Produtos",
				Titulo = "Gráfico Vendas de Produtos",
				Path = "100.frx",
				Menu = Menus[4],
				Observacao = "Exibe o valor total de vendas por mês"
			};
			AddRelatorio(resourcePath100, relatorioVO100);
			#endregion

			#region 101 - Operacoes - Nota Fiscal - Livro Fiscal de Entrada - Modelo 1.frx

			// Reports 101 to 106 all read key 7. Reports 101 and 102 share the same note.
			var resourcePath101 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.101 - Operacoes - Nota Fiscal - Livro Fiscal de Entrada - Modelo 1.frx";
			var relatorioVO101 = new RelatorioVO
			{
				Id = 101,
				Descricao = "Livro Fiscal Entrada Modelo 1",
				Titulo = "Livro Fiscal Entrada Modelo 1",
				Path = "101.frx",
				Menu = Menus[7],
				Observacao = "Livro de registro fiscal de entrada"
			};
			AddRelatorio(resourcePath101, relatorioVO101);
			#endregion

			#region 102 - Operacoes - Nota Fiscal - Livro Fiscal de Entrada - Modelo 1A.frx

			// Differs from report 101 only by the 1A model suffix, in the resource as well as in
			// Descricao and Titulo.
			var resourcePath102 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.102 - Operacoes - Nota Fiscal - Livro Fiscal de Entrada - Modelo 1A.frx";
			var relatorioVO102 = new RelatorioVO
			{
				Id = 102,
				Descricao = "Livro Fiscal Entrada Modelo 1A",
				Titulo = "Livro Fiscal Entrada Modelo 1A",
				Path = "102.frx",
				Menu = Menus[7],
				Observacao = "Livro de registro fiscal de entrada"
			};
			AddRelatorio(resourcePath102, relatorioVO102);
			#endregion

			#region 103 - Operacoes - Nota Fiscal - Livro Fiscal de Saida - Modelo 2.frx

			// Saida is unaccented in the resource and the titles, while the note writes saída.
			// Reports 103 and 104 share that note.
			var resourcePath103 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.103 - Operacoes - Nota Fiscal - Livro Fiscal de Saida - Modelo 2.frx";
			var relatorioVO103 = new RelatorioVO
			{
				Id = 103,
				Descricao = "Livro Fiscal Saida Modelo 2",
				Titulo = "Livro Fiscal Saida Modelo 2",
				Path = "103.frx",
				Menu = Menus[7],
				Observacao = "Livro de registro fiscal de saída"
			};
			AddRelatorio(resourcePath103, relatorioVO103);
			#endregion

			#region 104 - Operacoes - Nota Fiscal - Livro Fiscal de Saida - Modelo 2A.frx

			// Only the 2A suffix separates this entry from report 103.
			var resourcePath104 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.104 - Operacoes - Nota Fiscal - Livro Fiscal de Saida - Modelo 2A.frx";
			var relatorioVO104 = new RelatorioVO
			{
				Id = 104,
				Descricao = "Livro Fiscal Saida Modelo 2A",
				Titulo = "Livro Fiscal Saida Modelo 2A",
				Path = "104.frx",
				Menu = Menus[7],
				Observacao = "Livro de registro fiscal de saída"
			};
			AddRelatorio(resourcePath104, relatorioVO104);
			#endregion

			#region 105 - Operacoes - Livro Fiscal de Controle de Producao e Estoque.frx
			// The resource has no Nota Fiscal segment, yet the menu key is 7, like its neighbours.
			var resourcePath105 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.105 - Operacoes - Livro Fiscal de Controle de Producao e Estoque.frx";
			var relatorioVO105 = new RelatorioVO
			{
				Id = 105,
				Descricao = "Livro Fiscal Controle Producao e Estoque",
				Titulo = "Livro Fiscal Controle Producao e Estoque",
				Path = "105.frx",
				Menu = Menus[7],
				Observacao = "Controle quantitativo da produção e do estoque de mercadorias"
			};
			AddRelatorio(resourcePath105, relatorioVO105);
			#endregion

			#region 106 - Operacoes - Nota Fiscal - Livro Fiscal Inventario - Modelo 7.frx
			// Key 7. The closing Agrupado por grupo is part of the stored note.
			var resourcePath106 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.106 - Operacoes - Nota Fiscal - Livro Fiscal Inventario - Modelo 7.frx";
			var relatorioVO106 = new RelatorioVO
			{
				Id = 106,
				Descricao = "Livro Fiscal Inventario Modelo 7",
				Titulo = "Livro Fiscal Inventario Modelo 7",
				Path = "106.frx",
				Menu = Menus[7],
				Observacao = "Tem o objetivo de registrar todas as mercadorias em estoques quando do levantamento do balanço da empresa. Agrupado por grupo"
			};
			AddRelatorio(resourcePath106, relatorioVO106);
			#endregion

			#region 107 - Operacoes - Venda - Grafico Vendas por Bairro.frx

			// Reports 107 and 110 to 115 form a run of key-4 chart entries, each grouping by a
			// different field.
			var resourcePath107 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.107 - Operacoes - Venda - Grafico Vendas por Bairro.frx";
			var relatorioVO107 = new RelatorioVO
			{
				Id = 107,
				Descricao = "Gráfico de Vendas por Bairro",
				Titulo = "Gráfico de Vendas por Bairro",
				Path = "107.frx",
				Menu = Menus[4],
				Observacao = "Exibe o valor total de vendas agrupadas por bairros de clientes"
			};
			AddRelatorio(resourcePath107, relatorioVO107);
			#endregion

			#region 108 - Operacoes - Venda - Apuracao de Lucros.frx
			var resourcePath108 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.108 - Operacoes - Venda - Apuracao de Lucros.frx";
			// The note contains two CR LF pairs and is reused word for word by report 138.
			var relatorioVO108 = new RelatorioVO
			{
				Id = 108,
				Descricao = "Relatório de Apuração de Lucros",
				Titulo = "Relatório de Apuração de Lucros",
				Path = "108.frx",
				Menu = Menus[4],
				Observacao = "Exibe informações detalhadas sobre a apuração de lucro de cada item, agrupado por grupo.\r\nA coluna 'Sobra/Prej' é resultante da subtração (lucro real - lucro presumido).\r\nO coluna 'Lucro Real' é resultante da soma do (total da venda - custo - total preço custo)"
			};
			AddRelatorio(resourcePath108, relatorioVO108);
			#endregion

			#region 109 - Operacoes - Financeiro - Grafico - Documentos Recebidos por Bairro.frx
			// Key 193. Reports 118 to 121 repeat the same by-area chart pattern.
			var resourcePath109 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.109 - Operacoes - Financeiro - Grafico - Documentos Recebidos por Bairro.frx";
			var relatorioVO109 = new RelatorioVO
			{
				Id = 109,
				Descricao = "Gráfico - Documentos Recebidos por Bairro",
				Titulo = "Gráfico de Documentos Recebidos por Bairro",
				Path = "109.frx",
				Menu = Menus[193],
				Observacao = "Exibe a soma total de recebimentos agrupada por bairros"
			};
			AddRelatorio(resourcePath109, relatorioVO109);
			#endregion

			#region 110 - Operacoes - Venda - Grafico Vendas por Vendedor.frx
			// Key 4, like report 107. Descricao and Titulo are identical.
			var resourcePath110 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.110 - Operacoes - Venda - Grafico Vendas por Vendedor.frx";
			var relatorioVO110 = new RelatorioVO
			{
				Id = 110,
				Descricao = "Gráfico de Vendas por Vendedor",
				Titulo = "Gráfico de Vendas por Vendedor",
				Path = "110.frx",
				Menu = Menus[4],
				Observacao = "Exibe o valor total de vendas agrupadas por vendedor"
			};
			AddRelatorio(resourcePath110, relatorioVO110);
			#endregion

			#region 111 - Operacoes - Venda - Grafico Vendas por Rota.frx

			// Key 4. It follows the same grouping pattern as reports 107 and 110.
			var resourcePath111 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.111 - Operacoes - Venda - Grafico Vendas por Rota.frx";
			var relatorioVO111 = new RelatorioVO
			{
				Id = 111,
				Descricao = "Gráfico de Vendas por Rota",
				Titulo = "Gráfico de Vendas por Rota",
				Path = "111.frx",
				Menu = Menus[4],
				Observacao = "Exibe o valor total de vendas agrupadas por rota"
			};
			AddRelatorio(resourcePath111, relatorioVO111);
			#endregion

			#region 112 - Operacoes - Venda - Grafico Vendas por Regiao.frx

			// The note writes regiao without the accent, while Titulo writes Região.
			var resourcePath112 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.112 - Operacoes - Venda - Grafico Vendas por Regiao.frx";
			var relatorioVO112 = new RelatorioVO
			{
				Id = 112,
				Descricao = "Gráfico de Vendas por Região",
				Titulo = "Gráfico de Vendas por Região",
				Path = "112.frx",
				Menu = Menus[4],
				Observacao = "Exibe o valor total de vendas agrupadas por regiao"
			};
			AddRelatorio(resourcePath112, relatorioVO112);
			#endregion

			#region 113 - Operacoes - Venda - Grafico Vendas por Marcas.frx

			// Key 4. Marcas is plural in all three names.
			var resourcePath113 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.113 - Operacoes - Venda - Grafico Vendas por Marcas.frx";
			var relatorioVO113 = new RelatorioVO
			{
				Id = 113,
				Descricao = "Gráfico de Vendas por Marcas",
				Titulo = "Gráfico de Vendas por Marcas",
				Path = "113.frx",
				Menu = Menus[4],
				Observacao = "Exibe o valor total de vendas agrupadas por marcas"
			};
			AddRelatorio(resourcePath113, relatorioVO113);
			#endregion

			#region 114 - Operacoes - Venda - Grafico Vendas por Grupos.frx

			// Key 4. The note says grupo de produtos, the titles only Grupos.
			var resourcePath114 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.114 - Operacoes - Venda - Grafico Vendas por Grupos.frx";
			var relatorioVO114 = new RelatorioVO
			{
				Id = 114,
				Descricao = "Gráfico de Vendas por Grupos",
				Titulo = "Gráfico de Vendas por Grupos",
				Path = "114.frx",
				Menu = Menus[4],
				Observacao = "Exibe o valor total de vendas agrupadas por grupo de produtos"
			};
			AddRelatorio(resourcePath114, relatorioVO114);
			#endregion

			#region 115 - Operacoes - Venda - Grafico Vendas por Municipio.frx
			// Last of this key-4 chart run. Municipio is unaccented in the resource only.
			var resourcePath115 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.115 - Operacoes - Venda - Grafico Vendas por Municipio.frx";
			var relatorioVO115 = new RelatorioVO
			{
				Id = 115,
				Descricao = "Gráfico de Vendas por Município",
				Titulo = "Gráfico de Vendas por Município",
				Path = "115.frx",
				Menu = Menus[4],
				Observacao = "Exibe o valor total de vendas agrupadas por município"
			};
			AddRelatorio(resourcePath115, relatorioVO115);
			#endregion

			#region 116 - Operacoes - Nota Fiscal - Carta de Correcao.frx
			// Menu is null and no Observacao is set, as for report 78.
			var resourcePath116 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.116 - Operacoes - Nota Fiscal - Carta de Correcao.frx";
			var relatorioVO116 = new RelatorioVO
			{
				Id = 116,
				Descricao = "Carta de Correção Eletrônica",
				Titulo = "Carta de Correção Eletrônica",
				Path = "116.frx",
				Menu = null
			};
			AddRelatorio(resourcePath116, relatorioVO116);
			#endregion

			#region 117 - Operacoes - Condicional - Saida de Condicional.frx
			// Menu is null and there is no note. Saida is unaccented in every field.
			var resourcePath117 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.117 - Operacoes - Condicional - Saida de Condicional.frx";
			var relatorioVO117 = new RelatorioVO
			{
				Id = 117,
				Descricao = "Condicional Saida",
				Titulo = "Condicional Saida",
				Path = "117.frx",
				Menu = null
			};
			AddRelatorio(resourcePath117, relatorioVO117);
			#endregion

			#region 118 - Operacoes - Financeiro - Grafico - Documentos Recebidos por Vendedor.frx

			// Reports 118 to 121 are key-193 charts that split receipts the way report 109 does.
			var resourcePath118 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.118 - Operacoes - Financeiro - Grafico - Documentos Recebidos por Vendedor.frx";
			var relatorioVO118 = new RelatorioVO
			{
				Id = 118,
				Descricao = "Gráfico - Documentos Recebidos por Vendedor",
				Titulo = "Gráfico de Documentos Recebidos por Vendedor",
				Path = "118.frx",
				Menu = Menus[193],
				Observacao = "Exibe a soma total de recebimentos derivados de vendas, agrupados pelo vendedor"
			};
			AddRelatorio(resourcePath118, relatorioVO118);
			#endregion

			#region 119 - Operacoes - Financeiro - Grafico - Documentos Recebidos por Regiao.frx
			// Key 193. Regiao is unaccented in the resource only.
			var resourcePath119 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.119 - Operacoes - Financeiro - Grafico - Documentos Recebidos por Regiao.frx";
			var relatorioVO119 = new RelatorioVO
			{
				Id = 119,
				Descricao = "Gráfico - Documentos Recebidos por Região",
				Titulo = "Gráfico de Documentos Recebidos por Região",
				Path = "119.frx",
				Menu = Menus[193],
				Observacao = "Exibe a soma total de recebimentos agrupados por região"
			};
			AddRelatorio(resourcePath119, relatorioVO119);
			#endregion

			#region 120 - Operacoes - Financeiro - Grafico - Documentos Recebidos por Rota.frx
			// Key 193. Same note pattern as report 119, with rota in place of região.
			var resourcePath120 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.120 - Operacoes - Financeiro - Grafico - Documentos Recebidos por Rota.frx";
			var relatorioVO120 = new RelatorioVO
			{
				Id = 120,
				Descricao = "Gráfico - Documentos Recebidos por Rota",
				Titulo = "Gráfico de Documentos Recebidos por Rota",
				Path = "120.frx",
				Menu = Menus[193],
				Observacao = "Exibe a soma total de recebimentos agrupados por rota"
			};
			AddRelatorio(resourcePath120, relatorioVO120);
			#endregion

			#region 121 - Operacoes - Financeiro - Grafico - Documentos Recebidos por Municipio.frx
			// Last of the 118 to 121 run, on key 193.
			var resourcePath121 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.121 - Operacoes - Financeiro - Grafico - Documentos Recebidos por Municipio.frx";
			var relatorioVO121 = new RelatorioVO
			{
				Id = 121,
				Descricao = "Gráfico - Documentos Recebidos por Município",
				Titulo = "Gráfico de Documentos Recebidos por Município",
				Path = "121.frx",
				Menu = Menus[193],
				Observacao = "Exibe a soma total de recebimentos agrupados por município"
			};
			AddRelatorio(resourcePath121, relatorioVO121);
			#endregion

			#region 122 - Operacoes - Financeiro - Relatorio Mensal Contas a Receber.frx
			// The note has a CR LF pair in the middle. Relatorio is unaccented in every field.
			var resourcePath122 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.122 - Operacoes - Financeiro - Relatorio Mensal Contas a Receber.frx";
			var relatorioVO122 = new RelatorioVO
			{
				Id = 122,
				Descricao = "Relatorio Mensal Contas a Receber",
				Titulo = "Relatorio Mensal Contas a Receber",
				Path = "122.frx",
				Menu = Menus[193],
				Observacao = "Informa os valores dos documentos a vencer, vencidos e seus respectivos juros de cada cliente, agrupado por mês e cujo a situação do documento esteje em aberto.\r\nOs filtros de data são por periodo de emissão, e o filtro de vendedor retornará os documentos gerados a partir de vendas realizadas pelo vendedor selecionado."
			};
			AddRelatorio(resourcePath122, relatorioVO122);
			#endregion

			#region 123 - Operacoes - Compra Nao Fiscal.frx
			// The resource says Compra Nao Fiscal, while the titles say Entrada de Estoque. Menu
			// is null.
			var resourcePath123 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.123 - Operacoes - Compra Nao Fiscal.frx";
			var relatorioVO123 = new RelatorioVO
			{
				Id = 123,
				Descricao = "Relatorio de Entrada de Estoque",
				Titulo = "Relatorio de Entrada de Estoque",
				Path = "123.frx",
				Menu = null,
				Observacao = "Este relatório lista as informações, itens e valores de uma entrada de estoque."
			};
			AddRelatorio(resourcePath123, relatorioVO123);
			#endregion

			#region 124 - Operacoes - Venda - Media de Prazo Usado por Vendedor.frx
			// Key 4. Media is unaccented everywhere.
			var resourcePath124 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.124 - Operacoes - Venda - Media de Prazo Usado por Vendedor.frx";
			var relatorioVO124 = new RelatorioVO
			{
				Id = 124,
				Descricao = "Media Prazo por Vendedor",
				Titulo = "Media Prazo por Vendedor",
				Path = "124.frx",
				Menu = Menus[4],
				Observacao = "Informa a quantidade e valor das vendas agrupadas por vendedor e por prazo de pagamento cedido"
			};
			AddRelatorio(resourcePath124, relatorioVO124);
			#endregion

			#region 125 - Operacoes - Venda - Comissao sobre Vendas - Vendedor - Atendimento.frx
			// Key 4. Reports 162, 179, 222 and 251 later add comissão variants on the same key.
			var resourcePath125 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.125 - Operacoes - Venda - Comissao sobre Vendas - Vendedor - Atendimento.frx";
			var relatorioVO125 = new RelatorioVO
			{
				Id = 125,
				Descricao = "Comissão sobre Vendas (Vendedor)",
				Titulo = "Comissão sobre Vendas (Vendedor)",
				Path = "125.frx",
				Menu = Menus[4],
				Observacao = "Comissão sobre vendas onde a porcentagem é definida no cadastro de vendedor e o vendedor é filtrado pela abertura do atendimento."
			};
			AddRelatorio(resourcePath125, relatorioVO125);
			#endregion

			#region 126 - Operacoes - Financeiro - Tesouraria - Fluxo de Tesouraria.frx
			// The resource says Fluxo de Tesouraria, while Descricao says Mov. Tesouraria por
			// Centro de Custo. Key 218, with reports 58 and 129.
			var resourcePath126 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.126 - Operacoes - Financeiro - Tesouraria - Fluxo de Tesouraria.frx";
			var relatorioVO126 = new RelatorioVO
			{
				Id = 126,
				Descricao = "Mov. Tesouraria por Centro de Custo",
				Titulo = "Mov. Tesouraria por Centro de Custo",
				Path = "126.frx",
				Menu = Menus[218],
				Observacao = "Informa as movimentações de tesouraria agrupadas por centro de custo"
			};
			AddRelatorio(resourcePath126, relatorioVO126);
			#endregion

			#region 127 - Operacoes - Venda - Fluxo Caixa com Movimentacao Bico.frx
			// Key 192. The second line of the note begins after a CR LF pair.
			var resourcePath127 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.127 - Operacoes - Venda - Fluxo Caixa com Movimentacao Bico.frx";
			var relatorioVO127 = new RelatorioVO
			{
				Id = 127,
				Descricao = "Mov. Registradora com Movimentação Bico",
				Titulo = "Mov. Registradora com Movimentação Bico",
				Path = "127.frx",
				Menu = Menus[192],
				Observacao = "Informa sobre o fluxo de movimentações de registradora, vendas faturadas com cheques ou cartões e movimentação dos bicos.\r\nTodos relacionados com ao mesmo código de abertura de registradora"
			};
			AddRelatorio(resourcePath127, relatorioVO127);
			#endregion

			#region 129 - Operacoes - Financeiro - Tesouraria - Fluxo de Tesouraria Agrupado por Dia.frx
			// No report 128 is registered. Key 218.
			var resourcePath129 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.129 - Operacoes - Financeiro - Tesouraria - Fluxo de Tesouraria Agrupado por Dia.frx";
			var relatorioVO129 = new RelatorioVO
			{
				Id = 129,
				Descricao = "Mov. Tesouraria por Dia",
				Titulo = "Mov. Tesouraria por Dia",
				Path = "129.frx",
				Menu = Menus[218],
				Observacao = "Informa as movimentações de Tesouraria agrupadas por dia. Necessário selecionar uma registradora!"
			};
			AddRelatorio(resourcePath129, relatorioVO129);
			#endregion

			#region 130 - Operacoes - Financeiro - Tesouraria - Fluxo de Conta Bancaria Agrupado por Dia.frx
			// The resource places this bank-account report under a Tesouraria segment, but its
			// menu key is 225, the same as report 48.
			var resourcePath130 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.130 - Operacoes - Financeiro - Tesouraria - Fluxo de Conta Bancaria Agrupado por Dia.frx";
			var relatorioVO130 = new RelatorioVO
			{
				Id = 130,
				Descricao = "Mov. Conta Bancária por Dia",
				Titulo = "Mov. Conta Bancária por Dia",
				Path = "130.frx",
				Menu = Menus[225],
				Observacao = "Informa as movimentações de Conta Bancária agrupadas por dia"
			};
			AddRelatorio(resourcePath130, relatorioVO130);
			#endregion

			#region 131 - Operacoes - Venda - Movimentacao Registradora por Tipo Pagamento com Bico.frx
			// Key 192. The long name is stored in full in both Descricao and Titulo.
			var resourcePath131 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.131 - Operacoes - Venda - Movimentacao Registradora por Tipo Pagamento com Bico.frx";
			var relatorioVO131 = new RelatorioVO
			{
				Id = 131,
				Descricao = "Resumo de Movimentações de Registradora com Movimentação Bico",
				Titulo = "Resumo de Movimentações de Registradora com Movimentação Bico",
				Path = "131.frx",
				Menu = Menus[192],
				Observacao = "Informa os valores das movimentações das registradoras e quantidade de movimentação dos bicos, agrupadas por tipo de pagamento e abertura"
			};
			AddRelatorio(resourcePath131, relatorioVO131);
			#endregion

			#region 132 - Operacoes - Financeiro - Grafico Informativo de Posicao Financeira.frx
			// Key 3. No Observacao is set, so the note keeps the RelatorioVO default.
			var resourcePath132 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.132 - Operacoes - Financeiro - Grafico Informativo de Posicao Financeira.frx";
			var relatorioVO132 = new RelatorioVO
			{
				Id = 132,
				Descricao = "Gráfico Resumo Posição Financeira",
				Titulo = "Gráfico Resumo Posição Financeira",
				Path = "132.frx",
				Menu = Menus[3]
			};
			AddRelatorio(resourcePath132, relatorioVO132);
			#endregion

			#region 133 - Operacoes - Venda - Carne Calsalio.frx

			// Menu is null and there is no note, so it is reached only by number or name.
			var resourcePath133 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.133 - Operacoes - Venda - Carne Calsalio.frx";
			var relatorioVO133 = new RelatorioVO
			{
				Id = 133,
				Descricao = "Carne Calsalio",
				Titulo = "Carne Calsalio",
				Path = "133.frx",
				Menu = null
			};
			AddRelatorio(resourcePath133, relatorioVO133);
			#endregion

			#region 134 - Operacoes - Venda - Contrato de Venda.frx
			// Menu is null and there is no note, like report 133 just before it.
			var resourcePath134 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.134 - Operacoes - Venda - Contrato de Venda.frx";
			var relatorioVO134 = new RelatorioVO
			{
				Id = 134,
				Descricao = "Contrato de Venda",
				Titulo = "Contrato de Venda",
				Path = "134.frx",
				Menu = null
			};
			AddRelatorio(resourcePath134, relatorioVO134);
			#endregion

			#region 136 - Operacoes - Venda - Grafico Vendas por Hora.frx

			// No report 135 is registered. Key 4.
			var resourcePath136 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.136 - Operacoes - Venda - Grafico Vendas por Hora.frx";
			var relatorioVO136 = new RelatorioVO
			{
				Id = 136,
				Descricao = "Gráfico de Vendas por Hora",
				Titulo = "Gráfico de Vendas por Hora",
				Path = "136.frx",
				Menu = Menus[4],
				Observacao = "Gráfico informativo do valor total vendido agrupado por hora"
			};
			AddRelatorio(resourcePath136, relatorioVO136);
			#endregion

			#region 137 - Operacoes - Analitico Venda Item Com Desconto Excedido.frx
			// The note holds a CR LF pair followed by a space. Key 4.
			var resourcePath137 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.137 - Operacoes - Analitico Venda Item Com Desconto Excedido.frx";
			var relatorioVO137 = new RelatorioVO
			{
				Id = 137,
				Descricao = "Analítico Venda Itens com Desconto Excedido",
				Titulo = "Analítico Venda Itens com Desconto Excedido",
				Path = "137.frx",
				Menu = Menus[4],
				Observacao = "Exibe somente os itens de venda que tiveram o limite de desconto excedido.\r\n Os totalizadores trazem os valores referente a venda, inclusive descontos de itens que não excederam o limite de desconto."
			};
			AddRelatorio(resourcePath137, relatorioVO137);
			#endregion

			#region 138 - Operacoes - Venda - Lucro Prezumido por Produto.frx

			// The resource says Lucro Prezumido por Produto, while the titles say Lucro por
			// Embalagem. The note is the same text as report 108's.
			var resourcePath138 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.138 - Operacoes - Venda - Lucro Prezumido por Produto.frx";
			var relatorioVO138 = new RelatorioVO
			{
				Id = 138,
				Descricao = "Relatório de Lucro por Embalagem",
				Titulo = "Relatório de Lucro por Embalagem",
				Path = "138.frx",
				Menu = Menus[4],
				Observacao = "Exibe informações detalhadas sobre a apuração de lucro de cada produto, agrupado por grupo.\r\nA coluna 'Sobra/Prej' é resultante da subtração (lucro real - lucro presumido).\r\nO coluna 'Lucro Real' é resultante da soma do (total da venda - custo - total preço custo)"
			};
			AddRelatorio(resourcePath138, relatorioVO138);
			#endregion

			#region 139 - Operacoes - Financeiro - Analitico Recebimento Cartao Credito Debito.frx
			// Key 193. The slash in Crédito/Débito appears only in the titles; the resource writes
			// Credito Debito.
			var resourcePath139 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.139 - Operacoes - Financeiro - Analitico Recebimento Cartao Credito Debito.frx";
			var relatorioVO139 = new RelatorioVO
			{
				Id = 139,
				Descricao = "Analítico Recebimento Cartão Crédito/Débito",
				Titulo = "Analítico Recebimento Cartão Crédito/Débito",
				Path = "139.frx",
				Menu = Menus[193],
				Observacao = "Este relatório informa todas movimentações de cartão crédito/débito derivadas de vendas ou recebimentos"
			};
			AddRelatorio(resourcePath139, relatorioVO139);
			#endregion

			#region  140 - Operacoes - Financeiro - DRE Caixa e Competencia.frx
			// The region label begins with an extra space, but the resource name itself does not.
			var resourcePath140 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.140 - Operacoes - Financeiro - DRE Caixa e Competencia.frx";
			// Descricao ends with a trailing space. Key 3, and no note is set.
			var relatorioVO140 = new RelatorioVO
			{
				Id = 140,
				Descricao = "Relatorio Analítico DRE ",
				Titulo = "Relatorio Analítico DRE",
				Path = "140.frx",
				Menu = Menus[3]
			};
			AddRelatorio(resourcePath140, relatorioVO140);
			#endregion

			#region 141 - Operacoes - Venda - Resumo Vendas e Recebimento.frx

			var resourcePath141 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.141 - Operacoes - Venda - Resumo Vendas e Recebimento.frx";
			// Key 4. The note ends with a trailing space.
			var relatorioVO141 = new RelatorioVO
			{
				Id = 141,
				Descricao = "R. Vendas e Receb. por Meio de Pagamento",
				Titulo = "R. Vendas e Receb. por Meio de Pagamento",
				Path = "141.frx",
				Menu = Menus[4],
				Observacao = "Este relatório informa o valor e a quantidade de cada meio de pagamento utilizado nas Vendas e/ou Financeiro. "
			};
			AddRelatorio(resourcePath141, relatorioVO141);
			#endregion

			#region 142 - Operacoes - Nota Fiscal - DANFE ESPELHO.frx

			// Menu is null and there is no note. The resource writes ESPELHO in capitals, and
			// Descricao and Titulo do not.
			var resourcePath142 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.142 - Operacoes - Nota Fiscal - DANFE ESPELHO.frx";
			var relatorioVO142 = new RelatorioVO
			{
				Id = 142,
				Descricao = "DANFE Espelho",
				Titulo = "DANFE Espelho",
				Path = "142.frx",
				Menu = null
			};
			AddRelatorio(resourcePath142, relatorioVO142);
			#endregion

			#region 144 - Operacoes - Estoque - Produto vencimento por Periodo.frx
			// No report 143 is registered. The note begins with a space.
			var resourcePath144 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.144 - Operacoes - Estoque - Produto vencimento por Periodo.frx";
			var relatorioVO144 = new RelatorioVO
			{
				Id = 144,
				Descricao = "Vencimento de Produto por Período",
				Titulo = "Vencimento de Produto por Período",
				Path = "144.frx",
				Menu = Menus[6],
				Observacao = " Este relatório exibe informações pertinentes aos produtos oriundos de notas fiscais de fornecedores e compras não fiscais"
			};
			AddRelatorio(resourcePath144, relatorioVO144);
			#endregion

			#region 145 - Operacoes - Central Credito - Autorizacao de Credito.frx
			// Menu is null. The note begins with a space, as in reports 144 and 146.
			var resourcePath145 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.145 - Operacoes - Central Credito - Autorizacao de Credito.frx";
			var relatorioVO145 = new RelatorioVO
			{
				Id = 145,
				Descricao = "Autorização de Crédito",
				Titulo = "Autorização de Crédito",
				Path = "145.frx",
				Menu = null,
				Observacao = " Este relatório exibe informações pertinentes a autorização de crédito realizada por um credenciado"
			};
			AddRelatorio(resourcePath145, relatorioVO145);
			#endregion

			#region 146 - Operacoes - Estoque - Produto Preco por Tabela.frx
			// Key 6. The resource spells Preco, the titles Preço.
			var resourcePath146 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.146 - Operacoes - Estoque - Produto Preco por Tabela.frx";
			var relatorioVO146 = new RelatorioVO
			{
				Id = 146,
				Descricao = "Produto Preço por Tabela",
				Titulo = "Produto Preço por Tabela",
				Path = "146.frx",
				Menu = Menus[6],
				Observacao = " Este relatório informa o preço dos produtos por tabela de preço"
			};
			AddRelatorio(resourcePath146, relatorioVO146);
			#endregion

			#region 147 - Operacoes - Estoque - Saidas Diversas.frx
			// Key 6. This entry is separate from report 45, which has the singular Saida Diversa
			// and no menu.
			var resourcePath147 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.147 - Operacoes - Estoque - Saidas Diversas.frx";
			var relatorioVO147 = new RelatorioVO
			{
				Id = 147,
				Descricao = "Saídas Diversas",
				Titulo = "Saídas Diversas",
				Path = "147.frx",
				Menu = Menus[6],
				Observacao = "Exibe as embalagens retiradas do estoque por motivos diversos"
			};
			AddRelatorio(resourcePath147, relatorioVO147);
			#endregion

			#region 148 - Operacoes - Desenvolvimento - Solicitacao.frx

			// The only entry that reads Menus key 356.
			var resourcePath148 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.148 - Operacoes - Desenvolvimento - Solicitacao.frx";
			var relatorioVO148 = new RelatorioVO
			{
				Id = 148,
				Descricao = "Solicitação de Mudanças",
				Titulo = "Solicitação de Mudanças",
				Path = "148.frx",
				Menu = Menus[356],
				Observacao = "Exibe as solicitações de alteração ou implementação para projetos específicos"
			};
			AddRelatorio(resourcePath148, relatorioVO148);
			#endregion

			#region 149 - Operacoes - Financeiro - Duplicata.frx

			// Menu is null. Descricao, Titulo and Observacao are all the single word Duplicata.
			var resourcePath149 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.149 - Operacoes - Financeiro - Duplicata.frx";
			var relatorioVO149 = new RelatorioVO
			{
				Id = 149,
				Descricao = "Duplicata",
				Titulo = "Duplicata",
				Path = "149.frx",
				Menu = null,
				Observacao = "Duplicata"
			};
			AddRelatorio(resourcePath149, relatorioVO149);
			#endregion

			#region 150 - Operacoes - Financeiro  - Boleto Manual.frx
			// The region label says "Operacoes", but the resource name does not contain that
			// segment. The resource name is the value that counts when the template is loaded.
			var resourcePath150 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.150 - Financeiro  - Boleto Manual.frx";
			// Key 193, like report 62, the other boleto entry. No note is set.
			var relatorioVO150 = new RelatorioVO
			{
				Id = 150,
				Descricao = "Boletos - Manual",
				Titulo = "Boletos - Manual",
				Path = "150.frx",
				Menu = Menus[193],
			};
			AddRelatorio(resourcePath150, relatorioVO150);
			#endregion

			#region 151 - Operacoes - Financeiro - Documentos Recebidos por Clientes.frx
			// Key 193. Clientes is plural in all three names.
			var resourcePath151 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.151 - Operacoes - Financeiro - Documentos Recebidos por Clientes.frx";
			var relatorioVO151 = new RelatorioVO
			{
				Id = 151,
				Descricao = "Documentos Recebidos por Clientes",
				Titulo = "Documentos Recebidos por Clientes",
				Path = "151.frx",
				Menu = Menus[193],
				Observacao = "Informa o valor total de documentos recebidos por clientes. Filtro de período é obrigatório"
			};
			AddRelatorio(resourcePath151, relatorioVO151);
			#endregion

			#region 152 - Operacoes - Nota Fiscal Pis Cofins Detalhado.frx

			// The resource reads Operacoes - Nota Fiscal Pis Cofins Detalhado with no hyphen after
			// Nota Fiscal. Key 7.
			var resourcePath152 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.152 - Operacoes - Nota Fiscal Pis Cofins Detalhado.frx";
			var relatorioVO152 = new RelatorioVO
			{
				Id = 152,
				Descricao = "Nota Fiscal Pis Cofins Detalhado",
				Titulo = "Nota Fiscal Pis Cofins Detalhado",
				Path = "152.frx",
				Menu = Menus[7],
				Observacao = "Informa valores detalhado de pis e Cofins de Notas Fiscais de entrada e saída."
			};
			AddRelatorio(resourcePath152, relatorioVO152);
			#endregion

			#region 154 - Operacoes - Financeiro - Analitico de Contas Receber Duplicata Boleto por Cliente.frx
			// No report 153 is registered. Key 193.
			var resourcePath154 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.154 - Operacoes - Financeiro - Analitico de Contas Receber Duplicata Boleto por Cliente.frx";
			var relatorioVO154 = new RelatorioVO
			{
				Id = 154,
				Descricao = "Analítico C. Receber Duplicata Boleto por Cliente",
				Titulo = "Analítico C. Receber Duplicata Boleto por Cliente",
				Path = "154.frx",
				Menu = Menus[193],
				Observacao = "Exibe a soma total dos valores referente à contas a receber, duplicatas e boletos"
			};
			AddRelatorio(resourcePath154, relatorioVO154);
			#endregion

			#region 155 - Operacoes - Nota Fiscal - Nota Fiscal Propria Conferencia SPED ICMS.frx
			// Key 7. The resource writes Propria without the accent, and the titles write Própria.
			var resourcePath155 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.155 - Operacoes - Nota Fiscal - Nota Fiscal Propria Conferencia SPED ICMS.frx";
			var relatorioVO155 = new RelatorioVO
			{
				Id = 155,
				Descricao = "Nota Fiscal Própria - Conferência SPED ICMS por CFOP",
				Titulo = "Nota Fiscal Própria - Conferência SPED ICMS por CFOP",
				Path = "155.frx",
				Menu = Menus[7],
				Observacao = "Exibe os totais de Notas Fiscais Próprias que estão validadas para o SPED ICMS separados por CFOP, semelhantemente ao relatório fornecido pelo PAV ICMS."
			};
			AddRelatorio(resourcePath155, relatorioVO155);
			#endregion

			#region 156 - Operacoes - Registro Fiscal Saida Mercadorias Prestacao Servico Resumido.frx
			// Key 7. Its resource name ends with Resumido, the only difference from report 157's.
			var resourcePath156 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.156 - Operacoes - Registro Fiscal Saida Mercadorias Prestacao Servico Resumido.frx";
			var relatorioVO156 = new RelatorioVO
			{
				Id = 156,
				Descricao = "Registro Fiscal SPED ICMS de Mercadorias e Prestação Serviço Resumido",
				Titulo = "Registro Fiscal SPED ICMS de Mercadorias e Prestação Serviço Resumido",
				Path = "156.frx",
				Menu = Menus[7],
				Observacao = "Exibe somente totais de Notas Fiscais e Vendas ECF que estão validadas para o SPED ICMS, agrupadas por CST ICMS e CFOP, baseado no relatório emitido pelo PAV."
			};
			AddRelatorio(resourcePath156, relatorioVO156);
			#endregion

			#region 157 - Operacoes - Registro Fiscal Saida Mercadorias Prestacao Servico.frx
			// Key 7. The resource lacks report 156's Resumido suffix, which keeps the two names
			// distinct.
			var resourcePath157 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.157 - Operacoes - Registro Fiscal Saida Mercadorias Prestacao Servico.frx";
			var relatorioVO157 = new RelatorioVO
			{
				Id = 157,
				Descricao = "Registro Fiscal SPED ICMS de Mercadorias e Prestação Serviço Detalhada",
				Titulo = "Registro Fiscal SPED ICMS de Mercadorias e Prestação Serviço Detalhada",
				Path = "157.frx",
				Menu = Menus[7],
				Observacao = "Exibe os totais de Notas Fiscais e Vendas ECF de forma detalhada que estão validadas para o SPED ICMS, baseado no relatório emitido pelo PAV. As informações são agrupadas por cliente destinatário."
			};
			AddRelatorio(resourcePath157, relatorioVO157);
			#endregion

			#region 158 - Financeiro - Previsao de Fluxo Diario.frx
			// The resource starts at Financeiro without Operacoes. Key 3, paired with report 159.
			var resourcePath158 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.158 - Financeiro - Previsao de Fluxo Diario.frx";
			var relatorioVO158 = new RelatorioVO
			{
				Id = 158,
				Descricao = "Previsão de Fluxo Diário",
				Titulo = "Previsão de Fluxo Diário",
				Path = "158.frx",
				Menu = Menus[3],
				Observacao = "Exibe Previsão de Fluxo Diário."
			};
			AddRelatorio(resourcePath158, relatorioVO158);
			#endregion

			#region 159 - Financeiro - Previsao de Fluxo Mensal.frx
			// Same shape as report 158, with Mensal in place of Diario. Key 3.
			var resourcePath159 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.159 - Financeiro - Previsao de Fluxo Mensal.frx";
			var relatorioVO159 = new RelatorioVO
			{
				Id = 159,
				Descricao = "Previsão de Fluxo Mensal",
				Titulo = "Previsão de Fluxo Mensal",
				Path = "159.frx",
				Menu = Menus[3],
				Observacao = "Exibe Previsão de Fluxo Mensal."
			};
			AddRelatorio(resourcePath159, relatorioVO159);
			#endregion

			#region 160 - Operacoes - Analitico pis cofins por embalagem.frx

			// Key 7. The resource writes pis cofins and embalagem in lower case, and the file name
			// has to match that case.
			var resourcePath160 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.160 - Operacoes - Analitico pis cofins por embalagem.frx";
			var relatorioVO160 = new RelatorioVO
			{
				Id = 160,
				Descricao = "Analítico Pis Cofins por Embalagem",
				Titulo = "Analítico Pis Cofins por Embalagem",
				Path = "160.frx",
				Menu = Menus[7],
				Observacao = "Informa a soma total liquida, quantidade e desconto dos itens de Notas Fiscais próprias e Vendas Fiscais, agrupados por embalagem e cst cofins"
			};
			AddRelatorio(resourcePath160, relatorioVO160);
			#endregion

			#region 161 - Operacoes - Atendimento - Impressao de Atendimento.frx
			// Menu is null and the note is the empty string.
			var resourcePath161 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.161 - Operacoes - Atendimento - Impressao de Atendimento.frx";
			var relatorioVO161 = new RelatorioVO
			{
				Id = 161,
				Descricao = "Impressão de Atendimento",
				Titulo = "Impressão de Atendimento",
				Path = "161.frx",
				Menu = null,
				Observacao = ""
			};
			AddRelatorio(resourcePath161, relatorioVO161);
			#endregion

			#region 162 - Operacoes - Venda - Comissao sobre Vendas Recebidas - Vendedor - Atendimento.frx

			// Key 4. The note holds a double space and a trailing space, both stored.
			var resourcePath162 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.162 - Operacoes - Venda - Comissao sobre Vendas Recebidas - Vendedor - Atendimento.frx";
			var relatorioVO162 = new RelatorioVO
			{
				Id = 162,
				Descricao = "Comissão sobre Vendas Recebidas (Vendedor)",
				Titulo = "Comissão sobre Vendas Recebidas (Vendedor)",
				Path = "162.frx",
				Menu = Menus[4],
				Observacao = "Comissão sobre vendas recebidas onde a porcentagem é definida no  cadastro de vendedor e o vendedor é filtrado pela abertura do atendimento. "
			};
			AddRelatorio(resourcePath162, relatorioVO162);
			#endregion

			#region 163 - Operacoes - Estoque - Produto Departamento.frx
			// The resource name here uses the "Consultas - Produto" segment while the region label
			// says "Operacoes - Estoque". Only the resource name is used to load the template.
			var resourcePath163 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.163 - Consultas - Produto - Departamento.frx";
			// Key 6. Descricao and Titulo carry the same long text.
			var relatorioVO163 = new RelatorioVO
			{
				Id = 163,
				Descricao = "Relatório Produtos por Departamento de Balança",
				Titulo = "Relatório Produtos por Departamento de Balança",
				Path = "163.frx",
				Menu = Menus[6],
				Observacao = "Filtro de Departamento Obrigatório. Exibe os produtos por departamento selecionado"
			};
			AddRelatorio(resourcePath163, relatorioVO163);
			#endregion

			#region 164 - Operacoes - Financeiro - Registradora - Espelho Fechamento PDV.frx

			// Key 192. The note defines the difference as credit minus debit.
			var resourcePath164 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.164 - Operacoes - Financeiro - Registradora - Espelho Fechamento PDV.frx";
			var relatorioVO164 = new RelatorioVO
			{
				Id = 164,
				Descricao = "Espelho Fechamento PDV",
				Titulo = "Espelho Fechamento PDV",
				Path = "164.frx",
				Menu = Menus[192],
				Observacao = "Exibe os valores de crédito, débito, diferença (Crédito - Débito) e saldo acumulativo agrupado por dia e centro de custo"
			};
			AddRelatorio(resourcePath164, relatorioVO164);
			#endregion

			#region 165 - Consultas - Produto - Estoque Inventario NCM.frx

			// Key 6. Inventario is unaccented only in the resource.
			var resourcePath165 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.165 - Consultas - Produto - Estoque Inventario NCM.frx";
			var relatorioVO165 = new RelatorioVO
			{
				Id = 165,
				Descricao = "Relatório de Inventário NCM",
				Titulo = "Relatório de Inventário NCM",
				Path = "165.frx",
				Menu = Menus[6],
				Observacao = "Exibe o estoque do produto no período informado. Modelo de Lei."
			};
			AddRelatorio(resourcePath165, relatorioVO165);
			#endregion

			#region 166 - Operacoes - Nota Fiscal - Livro Fiscal Entrada Modelo P1.frx

			// Key 7. Modelo P1 is spelled identically in the resource and the titles.
			var resourcePath166 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.166 - Operacoes - Nota Fiscal - Livro Fiscal Entrada Modelo P1.frx";
			var relatorioVO166 = new RelatorioVO
			{
				Id = 166,
				Descricao = "Livro Fiscal de Entrada Modelo P1",
				Titulo = "Livro Fiscal de Entrada Modelo P1",
				Path = "166.frx",
				Menu = Menus[7],
				Observacao = "Livro de registro fiscal de entradas"
			};
			AddRelatorio(resourcePath166, relatorioVO166);
			#endregion

			#region 167 - Operacoes - Estoque - Produto Lista de Preco.frx
			// Key 6. Preco is unaccented in the resource, while the titles write Preços.
			var resourcePath167 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.167 - Operacoes - Estoque - Produto Lista de Preco.frx";
			var relatorioVO167 = new RelatorioVO
			{
				Id = 167,
				Descricao = "Lista de Preços",
				Titulo = "Lista de Preços",
				Path = "167.frx",
				Menu = Menus[6],
				Observacao = "Relatório de preço dos produtos com estoque positivo"
			};
			AddRelatorio(resourcePath167, relatorioVO167);
			#endregion

			#region 168 - Operacoes - Nota Fiscal - Livro Fiscal Saída Modelo P 2A.frx

			// The resource contains the accented í of Saída and a space inside P 2A; both have to
			// match exactly. The note ends with a space.
			var resourcePath168 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.168 - Operacoes - Nota Fiscal - Livro Fiscal Saída Modelo P 2A.frx";
			var relatorioVO168 = new RelatorioVO
			{
				Id = 168,
				Descricao = "Livro Fiscal de Saída Modelo P 2A",
				Titulo = "Livro Fiscal de Saída Modelo P 2A",
				Path = "168.frx",
				Menu = Menus[7],
				Observacao = "Livro de registro fiscal de saídas "
			};
			AddRelatorio(resourcePath168, relatorioVO168);
			#endregion

			#region 169 - Consultas - Produto - Estoque Inventario Customizado.frx
			// Key 6. The resource says Customizado and the titles say Inventário SPED. Report 224
			// reuses this note.
			var resourcePath169 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.169 - Consultas - Produto - Estoque Inventario Customizado.frx";
			var relatorioVO169 = new RelatorioVO
			{
				Id = 169,
				Descricao = "Inventário SPED",
				Titulo = "Inventário SPED",
				Path = "169.frx",
				Menu = Menus[6],
				Observacao = "Inventário de SPED customizado a partir do lançamento de correções manuais."
			};
			AddRelatorio(resourcePath169, relatorioVO169);
			#endregion

			#region 170 - Operacoes - Financeiro - Contas a Pagar - Recibo a Pagar.frx

			// Menu is null and there is no note.
			var resourcePath170 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.170 - Operacoes - Financeiro - Contas a Pagar - Recibo a Pagar.frx";
			var relatorioVO170 = new RelatorioVO
			{
				Id = 170,
				Descricao = "Recibo à Pagar",
				Titulo = "Recibo à Pagar",
				Path = "170.frx",
				Menu = null
			};
			AddRelatorio(resourcePath170, relatorioVO170);
			#endregion

			#region 171 - Operacoes - Nota Fiscal - Consolidacao por NCM sintetico Entrada.frx

			// Reports 171, 172 and 174 share one note and key 7. Report 173 sits between them as a
			// key-4 chart.
			var resourcePath171 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.171 - Operacoes - Nota Fiscal - Consolidacao por NCM sintetico Entrada.frx";
			var relatorioVO171 = new RelatorioVO
			{
				Id = 171,
				Descricao = "Consolidação por NCM - Sintético - Entrada",
				Titulo = "Consolidação por NCM - Sintético - Entrada",
				Path = "171.frx",
				Menu = Menus[7],
				Observacao = "Relatório para conferência das informações geradas no SPED PIS/COFINS. O Imposto deverá ser apurado pelo Validador"
			};
			AddRelatorio(resourcePath171, relatorioVO171);
			#endregion

			#region 172 - Operacoes - Nota Fiscal - Consolidacao por Documento Fiscal sintetico Entrada.frx
			// Same note and key as report 171.
			var resourcePath172 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.172 - Operacoes - Nota Fiscal - Consolidacao por Documento Fiscal sintetico Entrada.frx";
			var relatorioVO172 = new RelatorioVO
			{
				Id = 172,
				Descricao = "Consolidação por Documento Fiscal - Sintético - Entrada",
				Titulo = "Consolidação por Documento Fiscal - Sintético - Entrada",
				Path = "172.frx",
				Menu = Menus[7],
				Observacao = "Relatório para conferência das informações geradas no SPED PIS/COFINS. O Imposto deverá ser apurado pelo Validador"
			};
			AddRelatorio(resourcePath172, relatorioVO172);
			#endregion

			#region 173 - Operacoes - Venda - Grafico Vendas Ultimos Meses.frx
			// Key 4. It sits between two key-7 entries only by number.
			var resourcePath173 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.173 - Operacoes - Venda - Grafico Vendas Ultimos Meses.frx";
			var relatorioVO173 = new RelatorioVO
			{
				Id = 173,
				Descricao = "Gráfico de Vendas no Últimos Meses",
				Titulo = "Gráfico de Vendas no Últimos Meses",
				Path = "173.frx",
				Menu = Menus[4],
				Observacao = "Gráfico informativo do valor total vendido nos últimos meses"
			};
			AddRelatorio(resourcePath173, relatorioVO173);
			#endregion

			#region 174 - Operacoes - Nota Fiscal - Consolidacao por NCM analitico Entrada.frx
			// Third entry with the shared note. The resource writes analitico in lower case.
			var resourcePath174 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.174 - Operacoes - Nota Fiscal - Consolidacao por NCM analitico Entrada.frx";
			var relatorioVO174 = new RelatorioVO
			{
				Id = 174,
				Descricao = "Consolidação por NCM - Analítico - Entrada",
				Titulo = "Consolidação por NCM - Analítico - Entrada",
				Path = "174.frx",
				Menu = Menus[7],
				Observacao = "Relatório para conferência das informações geradas no SPED PIS/COFINS. O Imposto deverá ser apurado pelo Validador"
			};
			AddRelatorio(resourcePath174, relatorioVO174);
			#endregion

			#region 175 - Operacoes - Financeiro - Contas a Receber - Recibo.frx

			// Menu is null and there is no note.
			var resourcePath175 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.175 - Operacoes - Financeiro - Contas a Receber - Recibo.frx";
			var relatorioVO175 = new RelatorioVO
			{
				Id = 175,
				Descricao = "Contas a Receber Recibo",
				Titulo = "Contas a Receber Recibo",
				Path = "175.frx",
				Menu = null
			};
			AddRelatorio(resourcePath175, relatorioVO175);
			#endregion

			#region 176 - Operacoes - Financeiro - Contas a Receber - Recebimento Pos Baixa Varios Clientes.frx

			// Menu is null and there is no note. Varios is unaccented in the resource.
			var resourcePath176 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.176 - Operacoes - Financeiro - Contas a Receber - Recebimento Pos Baixa Varios Clientes.frx";
			var relatorioVO176 = new RelatorioVO
			{
				Id = 176,
				Descricao = "Recebimento Pós Baixa de Vários Clientes",
				Titulo = "Recebimento Pós Baixa de Vários Clientes",
				Path = "176.frx",
				Menu = null
			};
			AddRelatorio(resourcePath176, relatorioVO176);
			#endregion

			#region 177 - Operacoes - Financeiro - Contas a Pagar - Pago Lista.frx

			// Menu is null and there is no note.
			var resourcePath177 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.177 - Operacoes - Financeiro - Contas a Pagar - Pago Lista.frx";
			var relatorioVO177 = new RelatorioVO
			{
				Id = 177,
				Descricao = "Pago Lista",
				Titulo = "Pago Lista",
				Path = "177.frx",
				Menu = null
			};
			AddRelatorio(resourcePath177, relatorioVO177);
			#endregion

			#region 178 - Operacoes - Financeiro - Contas a Pagar - Por Vencimento.frx
			// Key 220, with no Observacao set.
			var resourcePath178 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.178 - Operacoes - Financeiro - Contas a Pagar - Por Vencimento.frx";
			var relatorioVO178 = new RelatorioVO
			{
				Id = 178,
				Descricao = "Contas à Pagar por Vencimento",
				Titulo = "Contas à Pagar por Vencimento",
				Path = "178.frx",
				Menu = Menus[220]
			};
			AddRelatorio(resourcePath178, relatorioVO178);
			#endregion

			#region 179 - Operacoes - Venda - Comissao sobre Vendas - Produto - Atendimento.frx

			// Key 4. The note names the product register as the source of the percentage, while
			// report 125 names the seller register.
			var resourcePath179 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.179 - Operacoes - Venda - Comissao sobre Vendas - Produto - Atendimento.frx";
			var relatorioVO179 = new RelatorioVO
			{
				Id = 179,
				Descricao = "Comissão sobre Vendas (Produto)",
				Titulo = "Comissão sobre Vendas (Produto)",
				Path = "179.frx",
				Menu = Menus[4],
				Observacao = "Comissão sobre vendas onde a porcentagem é definida no cadastro de produto e o vendedor é filtrado pela abertura do atendimento."
			};
			AddRelatorio(resourcePath179, relatorioVO179);
			#endregion

			#region 180 - Operacoes - Pedido Compra.frx
			// Menu is null. The resource has no segment between Operacoes and the report name.
			var resourcePath180 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.180 - Operacoes - Pedido Compra.frx";
			var relatorioVO180 = new RelatorioVO
			{
				Id = 180,
				Descricao = "Pedido de Compra",
				Titulo = "Pedido de Compra",
				Path = "180.frx",
				Menu = null,
				Observacao = "Impressão do Pedido de Compra"
			};
			AddRelatorio(resourcePath180, relatorioVO180);
			#endregion

			#region 181 - Operacoes - Financeiro - Contas a Pagar - Fluxo de Caixa.frx
			// Key 220. Fluxo de Caixa appears in both the resource and the titles.
			var resourcePath181 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.181 - Operacoes - Financeiro - Contas a Pagar - Fluxo de Caixa.frx";
			var relatorioVO181 = new RelatorioVO
			{
				Id = 181,
				Descricao = "Fluxo de Caixa",
				Titulo = "Fluxo de Caixa",
				Path = "181.frx",
				Menu = Menus[220],
				Observacao = "Fluxo de caixa diário para detalhamento das previsões financeiras"
			};
			AddRelatorio(resourcePath181, relatorioVO181);
			#endregion

			#region 182 - Operacoes - Nota Fiscal - Conferencia de NCMs.frx

			// Key 7. NCMs is plural in all three names.
			var resourcePath182 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.182 - Operacoes - Nota Fiscal - Conferencia de NCMs.frx";
			var relatorioVO182 = new RelatorioVO
			{
				Id = 182,
				Descricao = "Conferência de NCMs",
				Titulo = "Conferência de NCMs",
				Path = "182.frx",
				Menu = Menus[7],
				Observacao = "Conferência de NCMs e de códigos das tabelas fiscais do SPED"
			};
			AddRelatorio(resourcePath182, relatorioVO182);
			#endregion

			#region 183 - Operacoes - Venda - Duplicata Venda 40 Colunas.frx
			// Descricao repeats the resource's segmented label instead of a display phrase. Menu
			// is null.
			var resourcePath183 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.183 - Operacoes - Venda - Duplicata Venda 40 Colunas.frx";
			var relatorioVO183 = new RelatorioVO
			{
				Id = 183,
				Descricao = "Operacoes - Venda - Duplicata Venda 40 Colunas",
				Titulo = "Duplicata 40 colunas",
				Path = "183.frx",
				Menu = null,
				Observacao = "Duplicata de 40 colunas para ser impresso na finalização da venda"
			};
			AddRelatorio(resourcePath183, relatorioVO183);
			#endregion

			#region 184 - Operacoes - Venda - Comprovante de Credito.frx
			// Descricao reads Comprovante de Credito and Titulo drops the de. Menu is null.
			var resourcePath184 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.184 - Operacoes - Venda - Comprovante de Credito.frx";
			var relatorioVO184 = new RelatorioVO
			{
				Id = 184,
				Descricao = "Comprovante de Credito",
				Titulo = "Comprovante Credito",
				Path = "184.frx",
				Menu = null,
				Observacao = "Comprovante de débito crédito para ser impresso na finalização da venda"
			};
			AddRelatorio(resourcePath184, relatorioVO184);
			#endregion

			#region 185 - Operacoes - Atendimento - Abastecimento - LMP.frx
			// Key 362, with reports 96 and 99.
			var resourcePath185 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.185 - Operacoes - Atendimento - Abastecimento - LMP.frx";
			var relatorioVO185 = new RelatorioVO
			{
				Id = 185,
				Descricao = "Livro Movimentacao Produto LMP",
				Titulo = "Livro Movimentacao Produto LMP",
				Path = "185.frx",
				Menu = Menus[362],
				Observacao = "Livro de Movimentações de Produto. Documento de registro de movimentação de todos os combustíveis comercializados."
			};
			AddRelatorio(resourcePath185, relatorioVO185);
			#endregion

			#region 186 - Operacoes - Nota Fiscal - Conferencia SPED ICMS.frx
			// Menus key 314 is read here and by report 187 only.
			var resourcePath186 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.186 - Operacoes - Nota Fiscal - Conferencia SPED ICMS.frx";
			var relatorioVO186 = new RelatorioVO
			{
				Id = 186,
				Descricao = "Conferencia SPED ICMS",
				Titulo = "Conferencia SPED ICMS",
				Path = "186.frx",
				Menu = Menus[314],
				Observacao = "Relatório para conferência antecipa de SPED (CÁLCULO DE ICMS). Os valores apresentados neste relatório estão de acordo com os valores que seram apresentados no SPED."
			};
			AddRelatorio(resourcePath186, relatorioVO186);
			#endregion

			#region 187 - Operacoes - Nota Fiscal - Conferencia SPED PIS-COFINS.frx
			// The resource writes PIS-COFINS with a hyphen while the titles use PIS/COFINS; a
			// slash is not allowed in a file name.
			var resourcePath187 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.187 - Operacoes - Nota Fiscal - Conferencia SPED PIS-COFINS.frx";
			var relatorioVO187 = new RelatorioVO
			{
				Id = 187,
				Descricao = "Conferencia SPED PIS/COFINS",
				Titulo = "Conferencia SPED PIS/COFINS",
				Path = "187.frx",
				Menu = Menus[314],
				Observacao = "Relatório para conferência antecipa de SPED (CÁLCULO DE PIS E COFINS). Os valores apresentados neste relatório estão de acordo com os valores que seram apresentados no SPED."
			};
			AddRelatorio(resourcePath187, relatorioVO187);
			#endregion

			#region 188 - Operacoes - Retirar Item - Entrega Futura Retirada.frx
			// Key 6. The resource segment is Retirar Item.
			var resourcePath188 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.188 - Operacoes - Retirar Item - Entrega Futura Retirada.frx";
			var relatorioVO188 = new RelatorioVO
			{
				Id = 188,
				Descricao = "Entrega Futura Retirada",
				Titulo = "Entrega Futura Retirada",
				Path = "188.frx",
				Menu = Menus[6],
				Observacao = "Exibe as os itens de uma Retirada Futura entregues."
			};
			AddRelatorio(resourcePath188, relatorioVO188);
			#endregion

			#region 189 - Cadastros - Cliente - Ficha Cadastral
			// The region label lacks .frx, but the resource name keeps it. Key 18.
			var resourcePath189 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.189 - Cadastros - Cliente - Ficha Cadastral.frx";
			var relatorioVO189 = new RelatorioVO
			{
				Id = 189,
				Descricao = "Cliente - Ficha Cadastral",
				Titulo = "Cliente - Ficha Cadastral",
				Path = "189.frx",
				Menu = Menus[18],
				Observacao = "Exibe a ficha cadastral completa do cliente."
			};
			AddRelatorio(resourcePath189, relatorioVO189);
			#endregion

			#region 190 - Operacoes - Venda - Clientes Sem Movimentacao.frx
			// The resource is under Operacoes - Venda, yet the key is 18, the same as reports 3, 4
			// and 9.
			var resourcePath190 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.190 - Operacoes - Venda - Clientes Sem Movimentacao.frx";
			var relatorioVO190 = new RelatorioVO
			{
				Id = 190,
				Descricao = "Clientes Sem Movimento",
				Titulo = "Clientes Sem Movimento",
				Path = "190.frx",
				Menu = Menus[18],
				Observacao = "Exibe clientes que estão sem movimento a N dias baseado no filtro do relatório."
			};
			AddRelatorio(resourcePath190, relatorioVO190);
			#endregion

			#region 191 - Operacoes - Financeiro - Recibo Recebimento Avulso.frx

			// Menu is null. Avulso appears only in the resource and the note.
			var resourcePath191 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.191 - Operacoes - Financeiro - Recibo Recebimento Avulso.frx";
			var relatorioVO191 = new RelatorioVO
			{
				Id = 191,
				Descricao = "Financeiro - Recibo Recebimento",
				Titulo = "Financeiro - Recibo Recebimento",
				Path = "191.frx",
				Menu = null,
				Observacao = "Exibe o Recibo de Recebimento Avulso."
			};
			AddRelatorio(resourcePath191, relatorioVO191);
			#endregion

			#region 192 - Operacoes - Financeiro - Recibo Pagamento Avulso
			// Pairs with report 191: the same shape, with Pagamento in place of Recebimento. Menu
			// is null.
			var resourcePath192 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.192 - Operacoes - Financeiro - Recibo Pagamento Avulso.frx";
			var relatorioVO192 = new RelatorioVO
			{
				Id = 192,
				Descricao = "Financeiro - Recibo Pagamento",
				Titulo = "Financeiro - Recibo Pagamento",
				Path = "192.frx",
				Menu = null,
				Observacao = "Exibe o Recibo de Pagamento Avulso."
			};
			AddRelatorio(resourcePath192, relatorioVO192);
			#endregion

			#region 193 - Operacoes - Venda - Produtos Vendidos por Cliente
			// Key 4. Descricao adds Agrupados to the resource's wording.
			var resourcePath193 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.193 - Operacoes - Venda - Produtos Vendidos por Cliente.frx";
			var relatorioVO193 = new RelatorioVO
			{
				Id = 193,
				Descricao = "Venda - Produtos Vendidos Agrupados por Cliente",
				Titulo = "Venda - Produtos Vendidos Agrupados por Cliente",
				Path = "193.frx",
				Menu = Menus[4],
				Observacao = "Exibe os Produtos Vendidos Agrupados por Cliente."
			};
			AddRelatorio(resourcePath193, relatorioVO193);
			#endregion

			#region 194 - Operacoes - Financeiro - Contas a Receber por Vencimento
			// Key 3 rather than 193, the key of most other receivables entries.
			var resourcePath194 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.194 - Operacoes - Financeiro - Contas a Receber por Vencimento.frx";
			var relatorioVO194 = new RelatorioVO
			{
				Id = 194,
				Descricao = "Financeiro - Contas a Receber por Vencimento",
				Titulo = "Financeiro - Contas a Receber por Vencimento",
				Path = "194.frx",
				Menu = Menus[3],
				Observacao = "Exibe as Contas a Receber ordenadas por Data de Vencimento."
			};
			AddRelatorio(resourcePath194, relatorioVO194);
			#endregion

			#region 195 - Operacoes - Financeiro - Recibo Movimentacao Registradora
			// Reports 195, 196 and 197 are null-menu receipts with the same note pattern.
			var resourcePath195 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.195 - Operacoes - Financeiro - Recibo Movimentacao Registradora.frx";
			var relatorioVO195 = new RelatorioVO
			{
				Id = 195,
				Descricao = "Financeiro - Recibo Movimentação Registradora",
				Titulo = "Financeiro - Recibo Movimentação Registradora",
				Path = "195.frx",
				Menu = null,
				Observacao = "Exibe o Recibo Movimentação Registradora."
			};
			AddRelatorio(resourcePath195, relatorioVO195);
			#endregion

			#region 196 - Operacoes - Financeiro - Recibo Movimentacao Tesouraria
			// Middle of the 195 to 197 receipt run.
			var resourcePath196 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.196 - Operacoes - Financeiro - Recibo Movimentacao Tesouraria.frx";
			var relatorioVO196 = new RelatorioVO
			{
				Id = 196,
				Descricao = "Financeiro - Recibo Movimentação Tesouraria",
				Titulo = "Financeiro - Recibo Movimentação Tesouraria",
				Path = "196.frx",
				Menu = null,
				Observacao = "Exibe o Recibo Movimentação Tesouraria."
			};
			AddRelatorio(resourcePath196, relatorioVO196);
			#endregion

			#region 197 - Operacoes - Financeiro - Recibo Movimentacao Conta Bancaria
			// Last of the receipt run. Bancaria is unaccented only in the resource.
			var resourcePath197 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.197 - Operacoes - Financeiro - Recibo Movimentacao Conta Bancaria.frx";
			var relatorioVO197 = new RelatorioVO
			{
				Id = 197,
				Descricao = "Financeiro - Recibo Movimentação Conta Bancária",
				Titulo = "Financeiro - Recibo Movimentação Conta Bancária",
				Path = "197.frx",
				Menu = null,
				Observacao = "Exibe o Recibo Movimentação Conta Bancária."
			};
			AddRelatorio(resourcePath197, relatorioVO197);
			#endregion

			#region 198 - Operacoes - Venda - Comanda Restaurante
			// Menu is null. The later comanda entries 236, 242 and 249 also leave Menu null.
			var resourcePath198 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.198 - Operacoes - Venda - Comanda Restaurante.frx";
			var relatorioVO198 = new RelatorioVO
			{
				Id = 198,
				Descricao = "Comanda Restaurante",
				Titulo = "Comanda Restaurante",
				Path = "198.frx",
				Menu = null,
				Observacao = "Impressão de comandas."
			};
			AddRelatorio(resourcePath198, relatorioVO198);
			#endregion

			#region 199 - Operacoes - Estoque - Balanco Divergencias
			// Menu is null. Balanco Divergencias is unaccented in the resource only.
			var resourcePath199 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.199 - Operacoes - Estoque - Balanco Divergencias.frx";
			var relatorioVO199 = new RelatorioVO
			{
				Id = 199,
				Descricao = "Estoque - Balanço Divergências",
				Titulo = "Estoque - Balanço Divergências",
				Path = "199.frx",
				Menu = null,
				Observacao = "Exibe as Divergências do Balanço de Estoque."
			};
			AddRelatorio(resourcePath199, relatorioVO199);
			#endregion

			#region 200 - Operacoes - Evento - Ingresso
			// Menu is null. The note is the title followed by a period.
			var resourcePath200 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.200 - Operacoes - Evento - Ingresso.frx";
			var relatorioVO200 = new RelatorioVO
			{
				Id = 200,
				Descricao = "Evento - Ingresso",
				Titulo = "Evento - Ingresso",
				Path = "200.frx",
				Menu = null,
				Observacao = "Evento - Ingresso."
			};
			AddRelatorio(resourcePath200, relatorioVO200);
			#endregion

			#region 201 - Operacoes - Financeiro - Contas a Pagar - Pagamentos Detalhados
			// Key 220. Its wording follows report 72, with pagamentos in place of recebimentos.
			var resourcePath201 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.201 - Operacoes - Financeiro - Contas a Pagar - Pagamentos Detalhados.frx";
			var relatorioVO201 = new RelatorioVO
			{
				Id = 201,
				Descricao = "Pagamentos por Tipo de Documento Detalhado",
				Titulo = "Pagamentos por Tipo de Documento Detalhado",
				Path = "201.frx",
				Menu = Menus[220],
				Observacao = "Exibe os documentos pagos de Contas a Pagar e informações pertinentes ao mesmo."
			};
			AddRelatorio(resourcePath201, relatorioVO201);
			#endregion

			#region 202 - Operacoes - Venda - Comissao sobre Vendas - Comissao Nivel - Atendimento

			// Key 1, not 4, although other comissão entries such as 125 read key 4.
			var resourcePath202 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.202 - Operacoes - Venda - Comissao sobre Vendas - Comissao Nivel - Atendimento.frx";
			var relatorioVO202 = new RelatorioVO
			{
				Id = 202,
				Descricao = "Comissão sobre Vendas (Nível de Comissão)",
				Titulo = "Comissão sobre Vendas (Nível de Comissão)",
				Path = "202.frx",
				Menu = Menus[1],
				Observacao = "Comissão sobre vendas onde a porcentagem é definida no  cadastro de nível de comissão e o vendedor é filtrado pela abertura do atendimento."
			};
			AddRelatorio(resourcePath202, relatorioVO202);
			#endregion

			#region 203 - Operacoes - Financeiro - Limite de Credito
			// The only entry that reads Menus key 208.
			var resourcePath203 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.203 - Operacoes - Financeiro - Limite de Credito.frx";
			var relatorioVO203 = new RelatorioVO
			{
				Id = 203,
				Descricao = "Relatório de Limite de Crédito",
				Titulo = "Limite de Crédito",
				Path = "203.frx",
				Menu = Menus[208],
				Observacao = "Exibe o Limite de Crédito e o Limite Utilizado por Cliente."
			};
			AddRelatorio(resourcePath203, relatorioVO203);
			#endregion

			#region 204 - Operacoes - Entrega - Recibo Entrega
			// Menu is null. Recibo Entrega in the resource gains a de in the titles.
			var resourcePath204 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.204 - Operacoes - Entrega - Recibo Entrega.frx";
			var relatorioVO204 = new RelatorioVO
			{
				Id = 204,
				Descricao = "Recibo de Entrega",
				Titulo = "Recibo de Entrega",
				Path = "204.frx",
				Menu = null,
				Observacao = "Exibe o Recibo de entrega."
			};
			AddRelatorio(resourcePath204, relatorioVO204);
			#endregion

			#region 205 - Operacoes - Venda - Vendas Faturamento Detalhado - Detalhamento Produto

			// Key 4. Its note extends report 74's note with a product-detail clause.
			var resourcePath205 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.205 - Operacoes - Venda - Vendas Faturamento Detalhado - Detalhamento Produto.frx";
			var relatorioVO205 = new RelatorioVO
			{
				Id = 205,
				Descricao = "Vendas - Faturamento Detalhado - Detalhamento Produto",
				Titulo = "Vendas - Faturamento Detalhado - Detalhamento Produto",
				Path = "205.frx",
				Menu = Menus[4],
				Observacao = "Exibe o faturamento das vendas realizadas, subdividindo o valor total aos tipos de pagamentos utilizados, com opção para detalhar os produtos."
			};
			AddRelatorio(resourcePath205, relatorioVO205);
			#endregion

			#region 206 - Operacoes - Venda - Comissao sobre Vendas Analitico - Comissao Nivel - Atendimento

			// Key 1, like report 202, the non-analytical version of the same report.
			var resourcePath206 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.206 - Operacoes - Venda - Comissao sobre Vendas Analitico - Comissao Nivel - Atendimento.frx";
			var relatorioVO206 = new RelatorioVO
			{
				Id = 206,
				Descricao = "Comissão sobre Vendas Analítico (Nível de Comissão)",
				Titulo = "Comissão sobre Vendas Analítico (Nível de Comissão)",
				Path = "206.frx",
				Menu = Menus[1],
				Observacao = "Comissão sobre vendas analítico onde a porcentagem é definida no cadastro de nível de comissão e o vendedor é filtrado pela abertura do atendimento."
			};
			AddRelatorio(resourcePath206, relatorioVO206);
			#endregion

			#region 207 - Operacoes - Venda - Itens Vendidos Por Grupo
			// Descricao reads Itens vendidos no período, while Titulo reads Itens Vendidos Por
			// Grupo. Key 4.
			var resourcePath207 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.207 - Operacoes - Venda - Itens Vendidos Por Grupo.frx";
			var relatorioVO207 = new RelatorioVO
			{
				Id = 207,
				Descricao = "Itens vendidos no período",
				Titulo = "Itens Vendidos Por Grupo",
				Path = "207.frx",
				Menu = Menus[4],
				Observacao = "Exibe os itens vendidos no período."
			};
			AddRelatorio(resourcePath207, relatorioVO207);
			#endregion

			#region 208 - Operacoes - Financeiro - Documentos Pagos por Fornecedor
			// Key 220. Report 212 uses the same note.
			var resourcePath208 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.208 - Operacoes - Financeiro - Documentos Pagos por Fornecedor.frx";
			var relatorioVO208 = new RelatorioVO
			{
				Id = 208,
				Descricao = "Documentos Pagos por Fornecedor",
				Titulo = "Documentos Pagos por Fornecedor",
				Path = "208.frx",
				Menu = Menus[220],
				Observacao = "Exibe o valor liquidado dos documentos pagos no período selecionado."
			};
			AddRelatorio(resourcePath208, relatorioVO208);
			#endregion

			#region 209 - Operacoes - Estorno - Comprovante de Estorno
			// Menu is null. Estorno appears in the resource, the titles and the note.
			var resourcePath209 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.209 - Operacoes - Estorno - Comprovante de Estorno.frx";
			var relatorioVO209 = new RelatorioVO
			{
				Id = 209,
				Descricao = "Comprovante de Estorno",
				Titulo = "Comprovante de Estorno",
				Path = "209.frx",
				Menu = null,
				Observacao = "Exibe o Comprovante de Estorno."
			};
			AddRelatorio(resourcePath209, relatorioVO209);
			#endregion

			#region 210 - Operacoes - Cadastros - Cliente - Pessoa Fisica Aniversario
			// The region label starts with Operacoes, but the resource starts at Cadastros. Key
			// 18.
			var resourcePath210 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.210 - Cadastros - Cliente - Pessoa Fisica Aniversario.frx";
			var relatorioVO210 = new RelatorioVO
			{
				Id = 210,
				Descricao = "Cliente Pessoa Física Aniversário",
				Titulo = "Cliente Pessoa Física Aniversário",
				Path = "210.frx",
				Menu = Menus[18],
				Observacao = "Exibe os Aniversariantes."
			};
			AddRelatorio(resourcePath210, relatorioVO210);
			#endregion

			#region 211 - Operacoes - Venda - Termo de Compromisso Retirada
			var resourcePath211 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.211 - Operacoes - Venda - Termo de Compromisso Retirada.frx";
			var relatorioVO211 = new RelatorioVO
			{
				Id = 211,
				Descricao = "Termo de Compromisso de Retirada",
				Titulo = "Termo de Compromisso de Retirada",
				Path = "211.frx",
				Menu = null,
				Observacao = ""
			};
			AddRelatorio(resourcePath211, relatorioVO211);
			#endregion

			#region 212 - Operacoes - Financeiro - Documentos Pagos por Pessoa
			// Same note and key 220 as report 208; only Fornecedor becomes Pessoa.
			var resourcePath212 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.212 - Operacoes - Financeiro - Documentos Pagos por Pessoa.frx";
			var relatorioVO212 = new RelatorioVO
			{
				Id = 212,
				Descricao = "Documentos Pagos por Pessoa",
				Titulo = "Documentos Pagos por Pessoa",
				Path = "212.frx",
				Menu = Menus[220],
				Observacao = "Exibe o valor liquidado dos documentos pagos no período selecionado."
			};
			AddRelatorio(resourcePath212, relatorioVO212);
			#endregion

			#region 213 - Operacoes - Consultas - Produto - Listagem Produto por Fornecedor
			// The resource is under Consultas despite the Operacoes region label. Key 6.
			var resourcePath213 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.213 - Consultas - Produto - Listagem Produto por Fornecedor.frx";
			var relatorioVO213 = new RelatorioVO
			{
				Id = 213,
				Descricao = "Listagem de Produtos por Fornecedor",
				Titulo = "Listagem de Produtos por Fornecedor",
				Path = "213.frx",
				Menu = Menus[6],
				Observacao = "Exibe a Listagem de Produto por Fornecedor."
			};
			AddRelatorio(resourcePath213, relatorioVO213);
			#endregion

			#region 214 - Operacoes - Credito - Comprovante de Credito.frx
			// Menu is null and the note is empty. Credito is unaccented in Descricao and Titulo.
			var resourcePath214 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.214 - Operacoes - Credito - Comprovante de Credito.frx";
			var relatorioVO214 = new RelatorioVO
			{
				Id = 214,
				Descricao = "Comprovante de Movimentação de Credito",
				Titulo = "Comprovante de Movimentação de Credito",
				Path = "214.frx",
				Menu = null,
				Observacao = ""
			};
			AddRelatorio(resourcePath214, relatorioVO214);
			#endregion

			#region 215 - Operacoes - Financeiro - Carta Aviso Debito - Modelo 1.frx
			// Reports 215 to 218 are four key-3 letter models that differ only by the final
			// number.
			var resourcePath215 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.215 - Operacoes - Financeiro - Carta Aviso Debito - Modelo 1.frx";
			var relatorioVO215 = new RelatorioVO
			{
				Id = 215,
				Descricao = "Carta Aviso de Débito - Modelo 1",
				Titulo = "Carta Aviso de Débito - Modelo 1",
				Path = "215.frx",
				Menu = Menus[3],
				Observacao = "Carta de Aviso de Débito - Modelo 1"
			};
			AddRelatorio(resourcePath215, relatorioVO215);
			#endregion

			#region 216 - Operacoes - Financeiro - Carta Aviso Debito - Modelo 2.frx
			// Modelo 2 of the key-3 letter run.
			var resourcePath216 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.216 - Operacoes - Financeiro - Carta Aviso Debito - Modelo 2.frx";
			var relatorioVO216 = new RelatorioVO
			{
				Id = 216,
				Descricao = "Carta Aviso de Débito - Modelo 2",
				Titulo = "Carta Aviso de Débito - Modelo 2",
				Path = "216.frx",
				Menu = Menus[3],
				Observacao = "Carta de Aviso de Débito - Modelo 2"
			};
			AddRelatorio(resourcePath216, relatorioVO216);
			#endregion

			#region 217 - Operacoes - Financeiro - Carta Aviso Debito - Modelo 3.frx
			// Modelo 3 of the run. Its note follows the same pattern as the others.
			var resourcePath217 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.217 - Operacoes - Financeiro - Carta Aviso Debito - Modelo 3.frx";
			var relatorioVO217 = new RelatorioVO
			{
				Id = 217,
				Descricao = "Carta Aviso de Débito - Modelo 3",
				Titulo = "Carta Aviso de Débito - Modelo 3",
				Path = "217.frx",
				Menu = Menus[3],
				Observacao = "Carta de Aviso de Débito - Modelo 3"
			};
			AddRelatorio(resourcePath217, relatorioVO217);
			#endregion

			#region 218 - Operacoes - Financeiro - Carta Aviso Debito - Modelo 4.frx
			// Descricao has a double space before the hyphen that Titulo lacks.
			var resourcePath218 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.218 - Operacoes - Financeiro - Carta Aviso Debito - Modelo 4.frx";
			var relatorioVO218 = new RelatorioVO
			{
				Id = 218,
				Descricao = "Carta Aviso de Débito  - Modelo 4",
				Titulo = "Carta Aviso de Débito - Modelo 4",
				Path = "218.frx",
				Menu = Menus[3],
				Observacao = "Carta de Aviso de Débito - Modelo 4"
			};
			AddRelatorio(resourcePath218, relatorioVO218);
			#endregion

			#region 219 - Operacoes - Consultas - Produto - Inventario - KARDEX
			// Key 6. This is the inventory version of report 69's KARDEX.
			var resourcePath219 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.219 - Consultas - Produto - Inventario - KARDEX.frx";
			var relatorioVO219 = new RelatorioVO
			{
				Id = 219,
				Descricao = "KARDEX Cronológico de Inventário",
				Titulo = "KARDEX Cronológico de Inventário",
				Path = "219.frx",
				Menu = Menus[6],
				Observacao = "Exibe todos registros de entradas, saídas e o inventário atual do produto selecionado"
			};
			AddRelatorio(resourcePath219, relatorioVO219);
			#endregion

			#region 220 - Operacoes - Estoque - Detalhamento de Estoque
			// Key 6. Descricao, Titulo and Path follow the usual pattern.
			var resourcePath220 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.220 - Operacoes - Estoque - Detalhamento de Estoque.frx";
			var relatorioVO220 = new RelatorioVO
			{
				Id = 220,
				Descricao = "Detalhamento de Estoque",
				Titulo = "Detalhamento de Estoque",
				Path = "220.frx",
				Menu = Menus[6],
				Observacao = "Este relatório informa o Detalhamento de Estoque"
			};
			AddRelatorio(resourcePath220, relatorioVO220);
			#endregion

			#region 221 - Operacoes - Estoque - Estoque Comprado e Vendido
			// Key 6. Estoque Comprado e Vendido is the same in every field.
			var resourcePath221 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.221 - Operacoes - Estoque - Estoque Comprado e Vendido.frx";
			var relatorioVO221 = new RelatorioVO
			{
				Id = 221,
				Descricao = "Estoque Comprado e Vendido",
				Titulo = "Estoque Comprado e Vendido",
				Path = "221.frx",
				Menu = Menus[6],
				Observacao = "Este relatório informa o Estoque Comprado e Vendido"
			};
			AddRelatorio(resourcePath221, relatorioVO221);
			#endregion

			#region 222 - Operacoes - Venda - Comissao sobre Vendas - Forma Pagamento - Atendimento

			// Key 4. The titles say Planos de Pagamento, while the resource says Forma Pagamento.
			var resourcePath222 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.222 - Operacoes - Venda - Comissao sobre Vendas - Forma Pagamento - Atendimento.frx";
			var relatorioVO222 = new RelatorioVO
			{
				Id = 222,
				Descricao = "Comissão sobre Vendas (Planos de Pagamento)",
				Titulo = "Comissão sobre Vendas (Planos de Pagamento)",
				Path = "222.frx",
				Menu = Menus[4],
				Observacao = "Comissão sobre vendas onde a porcentagem é definida no cadastro de forma de pagamento e o vendedor é filtrado pela abertura do atendimento."
			};
			AddRelatorio(resourcePath222, relatorioVO222);
			#endregion

			#region 223 - Operacoes - Financeiro - Cheques Devolvidos
			// Key 193. Cheques Devolvidos is the same in every field.
			var resourcePath223 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.223 - Operacoes - Financeiro - Cheques Devolvidos.frx";
			var relatorioVO223 = new RelatorioVO
			{
				Id = 223,
				Descricao = "Cheques Devolvidos",
				Titulo = "Cheques Devolvidos",
				Path = "223.frx",
				Menu = Menus[193],
				Observacao = "Exibe os Cheques Devolvidos"
			};
			AddRelatorio(resourcePath223, relatorioVO223);
			#endregion

			#region 224 - Operacoes - Consultas - Produto - Inventario Completo
			// Same note as report 169. Key 6.
			var resourcePath224 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.224 - Consultas - Produto - Inventario Completo.frx";
			var relatorioVO224 = new RelatorioVO
			{
				Id = 224,
				Descricao = "Inventário Completo",
				Titulo = "Inventário Completo",
				Path = "224.frx",
				Menu = Menus[6],
				Observacao = "Inventário de SPED customizado a partir do lançamento de correções manuais."
			};
			AddRelatorio(resourcePath224, relatorioVO224);
			#endregion

			#region 225 - Operacoes - Financeiro - Contas a Pagar - Pagamento por Dia
			// Key 220. Report 226 is its receivables counterpart.
			var resourcePath225 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.225 - Operacoes - Financeiro - Contas a Pagar - Pagamento por Dia.frx";
			var relatorioVO225 = new RelatorioVO
			{
				Id = 225,
				Descricao = "Pagamento por Dia",
				Titulo = "Pagamento por Dia",
				Path = "225.frx",
				Menu = Menus[220],
				Observacao = "Exibe as Contas a Pagar por Vencimento."
			};
			AddRelatorio(resourcePath225, relatorioVO225);
			#endregion

			#region 226 - Operacoes - Financeiro - Contas a Receber - Recebimento por Dia
			// Key 193, the receivables counterpart of report 225.
			var resourcePath226 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.226 - Operacoes - Financeiro - Contas a Receber - Recebimento por Dia.frx";
			var relatorioVO226 = new RelatorioVO
			{
				Id = 226,
				Descricao = "Recebimento por Dia",
				Titulo = "Recebimento por Dia",
				Path = "226.frx",
				Menu = Menus[193],
				Observacao = "Exibe as Contas a Receber por Vencimento."
			};
			AddRelatorio(resourcePath226, relatorioVO226);
			#endregion

			#region 227 - Operacoes - Estoque - Conferencia Ajuste de Estoque
			// Key 6. The resource writes Conferencia without the accent.
			var resourcePath227 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.227 - Operacoes - Estoque - Conferencia Ajuste de Estoque.frx";
			var relatorioVO227 = new RelatorioVO
			{
				Id = 227,
				Descricao = "Conferência de Ajuste de Estoque",
				Titulo = "Conferência de Ajuste de Estoque",
				Path = "227.frx",
				Menu = Menus[6],
				Observacao = "Exibe a Conferência de Ajuste de Estoque."
			};
			AddRelatorio(resourcePath227, relatorioVO227);
			#endregion

			#region 228 - Operacoes - Financeiro - Contas a Receber - Recebimentos Conferencia de Parcelas
			// Key 193. The resource writes Conferencia without the accent.
			var resourcePath228 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.228 - Operacoes - Financeiro - Contas a Receber - Recebimentos Conferencia de Parcelas.frx";
			var relatorioVO228 = new RelatorioVO
			{
				Id = 228,
				Descricao = "Conferência de Recebimentos de Parcelas",
				Titulo = "Conferência de Recebimentos de Parcelas",
				Path = "228.frx",
				Menu = Menus[193],
				Observacao = "Exibe a Conferência de Recebimentos de Parcelas."
			};
			AddRelatorio(resourcePath228, relatorioVO228);
			#endregion

			#region 229 - Operacoes - Financeiro - Vale
			// Key 220. It is separate from the null-menu vale entries 234, 244 and 255.
			var resourcePath229 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.229 - Operacoes - Financeiro - Vale.frx";
			var relatorioVO229 = new RelatorioVO
			{
				Id = 229,
				Descricao = "Vales Emitidos",
				Titulo = "Vales Emitidos",
				Path = "229.frx",
				Menu = Menus[220],
				Observacao = "Exibe os Vales Emitidos."
			};
			AddRelatorio(resourcePath229, relatorioVO229);
			#endregion

			#region 230 - Cadastros - Produto - Dados Fiscais Saida.frx

			// The only entry that reads Menus key 110.
			var resourcePath230 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.230 - Cadastros - Produto - Dados Fiscais Saida.frx";
			var relatorioVO230 = new RelatorioVO
			{
				Id = 230,
				Descricao = "Produtos - Dados Fiscais Saída",
				Titulo = "Produtos - Dados Fiscais Saída",
				Path = "230.frx",
				Menu = Menus[110],
				Observacao = "Exibe os Dados Fiscais de Saida"
			};
			AddRelatorio(resourcePath230, relatorioVO230);

			#endregion

			#region 231 - Operacoes - CRM - Desistencias de Atendimento
			// Menus key 39 is read here and by report 232 only.
			var resourcePath231 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.231 - Operacoes - CRM - Desistencias de Atendimento.frx";
			var relatorioVO231 = new RelatorioVO
			{
				Id = 231,
				Descricao = "Desistências de Atendimento",
				Titulo = "Desistências de Atendimento",
				Path = "231.frx",
				Menu = Menus[39],
				Observacao = "Exibe as Desistências de Atendimento"
			};
			AddRelatorio(resourcePath231, relatorioVO231);

			#endregion

			#region 232 - Operacoes - CRM - Produto Falta Estoque

			// Second and last key-39 entry.
			var resourcePath232 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.232 - Operacoes - CRM - Produto Falta Estoque.frx";
			var relatorioVO232 = new RelatorioVO
			{
				Id = 232,
				Descricao = "Produto Falta Estoque",
				Titulo = "Produto Falta Estoque",
				Path = "232.frx",
				Menu = Menus[39],
				Observacao = "Exibe os Produto Falta Estoque"
			};
			AddRelatorio(resourcePath232, relatorioVO232);

			#endregion

			#region 233 - Operacoes - Formacao Preco - Alteracoes de Preco na Formacao
			// Menu is null. Formacao and Alteracoes are unaccented only in the resource.
			var resourcePath233 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.233 - Operacoes - Formacao Preco - Alteracoes de Preco na Formacao.frx";
			var relatorioVO233 = new RelatorioVO
			{
				Id = 233,
				Descricao = "Alterações de Preço na Formação",
				Titulo = "Alterações de Preço na Formação",
				Path = "233.frx",
				Menu = null,
				Observacao = "Exibe os Produtos que foram precificados na formação de preço e também os que não foram precificados"
			};
			AddRelatorio(resourcePath233, relatorioVO233);

			#endregion

			#region 234 - Operacoes - Vale - Comprovante
			// Menu is null. It is one of several vale entries, together with 244, 245, 246 and
			// 255.
			var resourcePath234 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.234 - Operacoes - Vale - Comprovante.frx";
			var relatorioVO234 = new RelatorioVO
			{
				Id = 234,
				Descricao = "Comprovante de Vale",
				Titulo = "Comprovante de Vale",
				Path = "234.frx",
				Menu = null,
				Observacao = "Comprovante de vale gerado"
			};
			AddRelatorio(resourcePath234, relatorioVO234);
			#endregion

			#region 235 - Operacoes - Consultas - Produto - Inventario
			// Key 6. Inventario is unaccented in the resource.
			var resourcePath235 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.235 - Consultas - Produto - Inventario.frx";
			var relatorioVO235 = new RelatorioVO
			{
				Id = 235,
				Descricao = "Inventário",
				Titulo = "Inventário",
				Path = "235.frx",
				Menu = Menus[6],
				Observacao = "Exibe o estoque do produto no período informado"
			};
			AddRelatorio(resourcePath235, relatorioVO235);
			#endregion

			#region 236 - Operacoes - Venda - Comanda Restaurante - Ficha Individual

			// Menu is null. It belongs to the comanda group with reports 198, 242 and 249.
			var resourcePath236 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.236 - Operacoes - Venda - Comanda Restaurante - Ficha Individual.frx";
			var relatorioVO236 = new RelatorioVO
			{
				Id = 236,
				Descricao = "Comanda - Ficha Individual",
				Titulo = "Comanda - Ficha Individual",
				Path = "236.frx",
				Menu = null,
				Observacao = "Relatório de Ficha Individual de Comanda para produtos vendidos no módulo Gourmet"
			};
			AddRelatorio(resourcePath236, relatorioVO236);
			#endregion

			#region 237 - Operacoes - Financeiro - Comprovante Movimentacao Registradora

			// Menu is null. It is a comprovante counterpart of receipt report 195.
			var resourcePath237 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.237 - Operacoes - Financeiro - Comprovante Movimentacao Registradora.frx";
			var relatorioVO237 = new RelatorioVO
			{
				Id = 237,
				Descricao = "Financeiro - Comprovante Movimentação Registradora",
				Titulo = "Financeiro - Comprovante Movimentação Registradora",
				Path = "237.frx",
				Menu = null,
				Observacao = "Exibe o Comprovante Movimentação Registradora"
			};
			AddRelatorio(resourcePath237, relatorioVO237);
			#endregion

			#region 238 - Operacoes - Nota Fiscal - Sem Financeiro
			// Key 7. Propria and Sem Financeiro appear in the titles, with the accent in the
			// titles only.
			var resourcePath238 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.238 - Operacoes - Nota Fiscal - Sem Financeiro.frx";
			var relatorioVO238 = new RelatorioVO
			{
				Id = 238,
				Descricao = "Nota Fiscal Própria Sem Financeiro",
				Titulo = "Nota Fiscal Própria Sem Financeiro",
				Path = "238.frx",
				Menu = Menus[7],
				Observacao = "Exibe as Notas Fiscais Próprias Sem Financeiro"
			};
			AddRelatorio(resourcePath238, relatorioVO238);
			#endregion

			#region 239 - Operacoes - Financeiro - Contas a Receber - Recebimentos
			// Key 193. Recebimentos is the same in every field.
			var resourcePath239 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.239 - Operacoes - Financeiro - Contas a Receber - Recebimentos.frx";
			var relatorioVO239 = new RelatorioVO
			{
				Id = 239,
				Descricao = "Recebimentos",
				Titulo = "Recebimentos",
				Path = "239.frx",
				Menu = Menus[193],
				Observacao = "Exibe os documentos recebidos"
			};
			AddRelatorio(resourcePath239, relatorioVO239);
			#endregion

			#region 240 - Operacoes - Nota Fiscal - NFSe
			// Menu is null. NFSe appears only in the resource.
			var resourcePath240 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.240 - Operacoes - Nota Fiscal - NFSe.frx";
			var relatorioVO240 = new RelatorioVO
			{
				Id = 240,
				Descricao = "Nota Fiscal de Serviço Eletrônica",
				Titulo = "Nota Fiscal de Serviço Eletrônica",
				Path = "240.frx",
				Menu = null,
				Observacao = "Exibe Nota Fiscal de Serviço Eletrônica"
			};
			AddRelatorio(resourcePath240, relatorioVO240);
			#endregion

			#region 241 - Operacoes - Financeiro - Contas a Receber - Extrato por Cliente 40 Colunas
			// Key 193. 40 Colunas appears only in the resource.
			var resourcePath241 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.241 - Operacoes - Financeiro - Contas a Receber - Extrato por Cliente 40 Colunas.frx";
			var relatorioVO241 = new RelatorioVO
			{
				Id = 241,
				Descricao = "Contas à Receber - Extrato por Cliente",
				Titulo = "Contas à Receber - Extrato por Cliente",
				Path = "241.frx",
				Menu = Menus[193],
				Observacao = "Exibe Contas à Receber - Extrato por Cliente"
			};
			AddRelatorio(resourcePath241, relatorioVO241);
			#endregion

			#region 242 - Operacoes - Venda - Comanda Restaurante Cancelamento
			// Menu is null. The resource says Comanda Restaurante Cancelamento, and the titles
			// reverse the order.
			var resourcePath242 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.242 - Operacoes - Venda - Comanda Restaurante Cancelamento.frx";
			var relatorioVO242 = new RelatorioVO
			{
				Id = 242,
				Descricao = "Cancelamento de Comanda",
				Titulo = "Cancelamento de Comanda",
				Path = "242.frx",
				Menu = null,
				Observacao = "Imprime um cancelamento de comanda enviada"
			};
			AddRelatorio(resourcePath242, relatorioVO242);
			#endregion

			#region 243 - Operacoes - Venda - Duplicata Venda
			// Menu is null. It is separate from the 40-column version, report 183.
			var resourcePath243 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.243 - Operacoes - Venda - Duplicata Venda.frx";
			var relatorioVO243 = new RelatorioVO
			{
				Id = 243,
				Descricao = "Duplicatas da Venda",
				Titulo = "Duplicatas da Venda",
				Path = "243.frx",
				Menu = null,
				Observacao = "Duplicata para ser impresso na finalização da venda"
			};
			AddRelatorio(resourcePath243, relatorioVO243);
			#endregion

			#region 244 - Operacoes - Vale
			// Menu is null. Vale is the whole Descricao and Titulo.
			var resourcePath244 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.244 - Operacoes - Vale.frx";
			var relatorioVO244 = new RelatorioVO
			{
				Id = 244,
				Descricao = "Vale",
				Titulo = "Vale",
				Path = "244.frx",
				Menu = null,
				Observacao = "Vale gerado"
			};
			AddRelatorio(resourcePath244, relatorioVO244);
			#endregion

			#region 245 - Operacoes - Venda - Vale Venda
			// Menu is null. Vale Venda in the resource becomes Vale da Venda in the titles.
			var resourcePath245 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.245 - Operacoes - Venda - Vale Venda.frx";
			var relatorioVO245 = new RelatorioVO
			{
				Id = 245,
				Descricao = "Vale da Venda",
				Titulo = "Vale da Venda",
				Path = "245.frx",
				Menu = null,
				Observacao = "Vales para ser impresso na finalização da venda"
			};
			AddRelatorio(resourcePath245, relatorioVO245);
			#endregion

			#region 246 - Operacoes - Venda - Vale Troco
			// Menu is null. Vale Troco in the resource becomes Vale de Troco in the titles.
			var resourcePath246 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.246 - Operacoes - Venda - Vale Troco.frx";
			var relatorioVO246 = new RelatorioVO
			{
				Id = 246,
				Descricao = "Vale de Troco",
				Titulo = "Vale de Troco",
				Path = "246.frx",
				Menu = null,
				Observacao = "Vales para ser impresso na finalização de troco"
			};
			AddRelatorio(resourcePath246, relatorioVO246);
			#endregion

			#region 247 - Operacoes - Retirar Item - Resumo de Saldo de Produtos a Retirar
			// Key 6, like report 188, the other Retirar Item entry.
			var resourcePath247 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.247 - Operacoes - Retirar Item - Resumo de Saldo de Produtos a Retirar.frx";
			var relatorioVO247 = new RelatorioVO
			{
				Id = 247,
				Descricao = "Saldo de Produtos a Retirar",
				Titulo = "Saldo de Produtos a Retirar",
				Path = "247.frx",
				Menu = Menus[6],
				Observacao = "Resumo de Saldo de Produtos a Retirar"
			};
			AddRelatorio(resourcePath247, relatorioVO247);
			#endregion

			#region 248 - Operacoes - Financeiro - Grafico - Vendas por Canal de Venda

			// The resource sits under Financeiro - Grafico, yet the menu key is 4.
			var resourcePath248 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.248 - Operacoes - Financeiro - Grafico - Vendas por Canal de Venda.frx";
			var relatorioVO248 = new RelatorioVO
			{
				Id = 248,
				Descricao = "Vendas por Canal de Venda",
				Titulo = "Vendas por Canal de Venda",
				Path = "248.frx",
				Menu = Menus[4],
				Observacao = "Exibe as Vendas por Canal de Venda"
			};
			AddRelatorio(resourcePath248, relatorioVO248);
			#endregion

			#region 249 - Operacoes - Venda - Comanda Restaurante Conferencia
			// Menu is null. It is the last of the comanda entries.
			var resourcePath249 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.249 - Operacoes - Venda - Comanda Restaurante Conferencia.frx";
			var relatorioVO249 = new RelatorioVO
			{
				Id = 249,
				Descricao = "Conferência Comanda",
				Titulo = "Conferência Comanda",
				Path = "249.frx",
				Menu = null,
				Observacao = "Exibe as Conferência de Comanda"
			};
			AddRelatorio(resourcePath249, relatorioVO249);
			#endregion

			#region 250 - Operacoes - Distribuidora - Distribuicao de Carga

			// Menu is null. Distribuicao is unaccented in the resource.
			var resourcePath250 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.250 - Operacoes - Distribuidora - Distribuicao de Carga.frx";
			var relatorioVO250 = new RelatorioVO
			{
				Id = 250,
				Descricao = "Distribuição de Carga",
				Titulo = "Distribuição de Carga",
				Path = "250.frx",
				Menu = null,
				Observacao = "Exibe a Distribuição de Carga"
			};
			AddRelatorio(resourcePath250, relatorioVO250);
			#endregion

			#region 251 - Operacoes - Venda - Comissao sobre Vendas - Produto Grupo - Atendimento

			var resourcePath251 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.251 - Operacoes - Venda - Comissao sobre Vendas - Produto Grupo - Atendimento.frx";
			var relatorioVO251 = new RelatorioVO
			{
				Id = 251,
				Descricao = "Comissão sobre Vendas (Grupos de Produto)",
				Titulo = "Comissão sobre Vendas (Grupos de Produto)",
				Path = "251.frx",
				Menu = Menus[4],
				Observacao = "Comissão sobre vendas onde a porcentagem é definida no cadastro de grupo de produto e o vendedor é filtrado pela abertura do atendimento."
			};

			// Registered after a blank line inside the block; spacing has no effect on the entry.
			AddRelatorio(resourcePath251, relatorioVO251);
			#endregion

			#region 252 - Operacoes - Ordem Servico - Comissao sobre Ordens de Servicos Recebidas - Vendedor - Atendimento

			// Key 4. The resource sits under Ordem Servico rather than Venda.
			var resourcePath252 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.252 - Operacoes - Ordem Servico - Comissao sobre Ordens de Servicos Recebidas - Vendedor - Atendimento.frx";
			var relatorioVO252 = new RelatorioVO
			{
				Id = 252,
				Descricao = "Comissão sobre Ordens de Serviços Recebidas (Vendedor)",
				Titulo = "Comissão sobre Ordens de Serviços Recebidas (Vendedor)",
				Path = "252.frx",
				Menu = Menus[4],
				Observacao = "Comissão sobre ordem de serviços recebidos onde a porcentagem é definida no  cadastro de vendedor e o vendedor é filtrado pela abertura do atendimento."
			};
			AddRelatorio(resourcePath252, relatorioVO252);
			#endregion

			#region 253 - Operacoes - Venda - Produtos Vendidos por Dia
			// Key 4. The titles mention Vendedor e Data, which the resource's por Dia does not.
			var resourcePath253 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.253 - Operacoes - Venda - Produtos Vendidos por Dia.frx";
			var relatorioVO253 = new RelatorioVO
			{
				Id = 253,
				Descricao = "Venda - Produtos Vendidos Agrupados por Vendedor e Data",
				Titulo = "Venda - Produtos Vendidos Agrupados por Vendedor e Data",
				Path = "253.frx",
				Menu = Menus[4],
				Observacao = "Exibe os Produtos Vendidos Agrupados por Vendedor por Dia."
			};
			AddRelatorio(resourcePath253, relatorioVO253);
			#endregion

			#region 254 - Operacoes - Ordem Servico - Comissao sobre Ordens de Servicos por Item - Servico Item - Servico Item

			// The resource repeats Servico Item twice at its end, and that repetition must match
			// the embedded file.
			var resourcePath254 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.254 - Operacoes - Ordem Servico - Comissao sobre Ordens de Servicos por Item - Servico Item - Servico Item.frx";
			var relatorioVO254 = new RelatorioVO
			{
				Id = 254,
				Descricao = "Comissão sobre Ordens de Serviços por Item",
				Titulo = "Comissão sobre Ordens de Serviços por Item",
				Path = "254.frx",
				Menu = Menus[4],
				Observacao = "Comissão sobre ordem de serviço onde a porcentagem é definida pelo valor da comissão do serviço item no momento da inserção (histórico) e o vendedor é filtrado pelo vendedor que inseriu o serviço no atendimento."
			};
			AddRelatorio(resourcePath254, relatorioVO254);
			#endregion

			#region 255 - Operacoes - Vale - Comprovante Cancelamento
			// Menu is null. It is the cancellation counterpart of report 234.
			var resourcePath255 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.255 - Operacoes - Vale - Comprovante Cancelamento.frx";
			var relatorioVO255 = new RelatorioVO
			{
				Id = 255,
				Descricao = "Comprovante de Cancelamento de Vale",
				Titulo = "Comprovante de Cancelamento de Vale",
				Path = "255.frx",
				Menu = null,
				Observacao = "Comprovante de cancelamento de vale gerado"
			};
			AddRelatorio(resourcePath255, relatorioVO255);
			#endregion

			#region 256 - Operacoes - Venda - Comissao sobre Vendas por Item - Vendedor - Atendimento Item
			// Key 4. The note filters by the seller who inserted the item, while report 125
			// filters by the attendance opening.
			var resourcePath256 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.256 - Operacoes - Venda - Comissao sobre Vendas por Item - Vendedor - Atendimento Item.frx";
			var relatorioVO256 = new RelatorioVO
			{
				Id = 256,
				Descricao = "Comissão sobre Vendas por Item (Vendedor)",
				Titulo = "Comissão sobre Vendas por Item (Vendedor)",
				Path = "256.frx",
				Menu = Menus[4],
				Observacao = "Comissão sobre vendas onde a porcentagem é definida no  cadastro de vendedor e o vendedor é filtrado pelo vendedor que inseriu o item no atendimento."
			};
			AddRelatorio(resourcePath256, relatorioVO256);
			#endregion

			#region 257 - Operacoes - Atendimento - Ordem Servico Abertura
			// Menu is null and the note is empty.
			var resourcePath257 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.257 - Operacoes - Atendimento - Ordem Servico Abertura.frx";
			var relatorioVO257 = new RelatorioVO
			{
				Id = 257,
				Descricao = "Impressão de Abertura de Ordem Serviço",
				Titulo = "Impressão de Abertura de Ordem Serviço",
				Path = "257.frx",
				Menu = null,
				Observacao = ""
			};
			AddRelatorio(resourcePath257, relatorioVO257);
			#endregion

			#region 258 - Operacoes - Condicional - Resumo de Condicionais
			// Key 4, although the other Condicional entry, report 117, has no menu.
			var resourcePath258 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.258 - Operacoes - Condicional - Resumo de Condicionais.frx";
			var relatorioVO258 = new RelatorioVO
			{
				Id = 258,
				Descricao = "Resumo de Condicionais",
				Titulo = "Resumo de Condicionais",
				Path = "258.frx",
				Menu = Menus[4],
				Observacao = "Exibe Resumo de Condicionais"
			};
			AddRelatorio(resourcePath258, relatorioVO258);
			#endregion

			#region 259 - Operacoes - Financeiro - Registradora - Acompanhamento de Sobras e Faltas de Caixa
			// Key 192, the same as report 57 and the other register entries.
			var resourcePath259 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.259 - Operacoes - Financeiro - Registradora - Acompanhamento de Sobras e Faltas de Caixa.frx";
			var relatorioVO259 = new RelatorioVO
			{
				Id = 259,
				Descricao = "Acompanhamento de Sobras e Faltas de Caixa",
				Titulo = "Acompanhamento de Sobras e Faltas de Caixa",
				Path = "259.frx",
				Menu = Menus[192],
				Observacao = "Exibe Acompanhamento de Sobras e Faltas de Caixa"
			};
			AddRelatorio(resourcePath259, relatorioVO259);
			#endregion

			#region 260 - Operacoes - Financeiro - Contas a Receber - Avaliacao de Credito por Limite
			// Key 193. The resource says Avaliacao de Credito por Limite, and the titles say
			// Analítico.
			var resourcePath260 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.260 - Operacoes - Financeiro - Contas a Receber - Avaliacao de Credito por Limite.frx";
			var relatorioVO260 = new RelatorioVO
			{
				Id = 260,
				Descricao = "Analítico de Crédito por Limite",
				Titulo = "Analítico de Crédito por Limite",
				Path = "260.frx",
				Menu = Menus[193],
				Observacao = "Exibe o Analítico de Crédito por Limite"
			};
			AddRelatorio(resourcePath260, relatorioVO260);
			#endregion

			#region 261 - Operacoes - Atendimento - Ordens de Servico
			// Key 4. Ordens de Servico is unaccented in the resource.
			var resourcePath261 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.261 - Operacoes - Atendimento - Ordens de Servico.frx";
			var relatorioVO261 = new RelatorioVO
			{
				Id = 261,
				Descricao = "Ordens de Serviço",
				Titulo = "Ordens de Serviço",
				Path = "261.frx",
				Menu = Menus[4],
				Observacao = "Exibe as Ordens de Serviço"
			};
			AddRelatorio(resourcePath261, relatorioVO261);
			#endregion

			#region 262 - Operacoes - Venda - Itens Vendidos por Grade
			// Key 4. Grade appears in all three names.
			var resourcePath262 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.262 - Operacoes - Venda - Itens Vendidos por Grade.frx";
			var relatorioVO262 = new RelatorioVO
			{
				Id = 262,
				Descricao = "Itens Vendidos Por Grade",
				Titulo = "Itens Vendidos Por Grade",
				Path = "262.frx",
				Menu = Menus[4],
				Observacao = "Exibe os Itens Vendidos Por Grade."
			};
			AddRelatorio(resourcePath262, relatorioVO262);
			#endregion

			#region 263 - Operacoes - Financeiro - Credito
			// Key 220. Credito is unaccented in the resource.
			var resourcePath263 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.263 - Operacoes - Financeiro - Credito.frx";
			var relatorioVO263 = new RelatorioVO
			{
				Id = 263,
				Descricao = "Movimentação de Crédito",
				Titulo = "Movimentação de Crédito",
				Path = "263.frx",
				Menu = Menus[220],
				Observacao = "Exibe as movimentações de crédito."
			};
			AddRelatorio(resourcePath263, relatorioVO263);
			#endregion

			#region 264 - Cadastro - Produto - Lista de Preco de Atacado
			// The resource segment is Cadastro, singular, unlike the Cadastros segment elsewhere;
			// the name has to stay as written. Key 6.
			var resourcePath264 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.264 - Cadastro - Produto - Lista de Preco de Atacado.frx";
			var relatorioVO264 = new RelatorioVO
			{
				Id = 264,
				Descricao = "Produtos de Atacado",
				Titulo = "Produtos de Atacado",
				Path = "264.frx",
				Menu = Menus[6],
				Observacao = "Exibe os Preço de Atacado dos Produtos."
			};
			AddRelatorio(resourcePath264, relatorioVO264);
			#endregion

			#region 265 - Operacoes - Venda - Itens Vendidos no Atacado
			// Key 4. Atacado appears in all three names.
			var resourcePath265 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.265 - Operacoes - Venda - Itens Vendidos no Atacado.frx";
			var relatorioVO265 = new RelatorioVO
			{
				Id = 265,
				Descricao = "Itens Vendidos no Atacado",
				Titulo = "Itens Vendidos no Atacado",
				Path = "265.frx",
				Menu = Menus[4],
				Observacao = "Exibe os Itens Vendido no Atacado."
			};
			AddRelatorio(resourcePath265, relatorioVO265);
			#endregion

			#region 266 - Operacoes - Venda - Itens Cancelados por Venda
			// Key 4. Itens Cancelados por Venda is the same in every field.
			var resourcePath266 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.266 - Operacoes - Venda - Itens Cancelados por Venda.frx";
			var relatorioVO266 = new RelatorioVO
			{
				Id = 266,
				Descricao = "Itens Cancelados por Venda",
				Titulo = "Itens Cancelados por Venda",
				Path = "266.frx",
				Menu = Menus[4],
				Observacao = "Exibe os Itens Cancelados por Venda."
			};
			AddRelatorio(resourcePath266, relatorioVO266);
			#endregion

			#region 267 - Operacoes - Consultas - Produto - Estoque por Grupo
			// Key 6. The resource is under Consultas despite the Operacoes region label.
			var resourcePath267 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.267 - Consultas - Produto - Estoque por Grupo.frx";
			var relatorioVO267 = new RelatorioVO
			{
				Id = 267,
				Descricao = "Estoque por Grupo",
				Titulo = "Estoque por Grupo",
				Path = "267.frx",
				Menu = Menus[6],
				Observacao = "Exibe o estoque de produtos por grupo."
			};
			AddRelatorio(resourcePath267, relatorioVO267);
			#endregion

			#region 268 - Operacoes - Venda - Vendas Diarias - Vendedor por Item
			// Key 4. The note repeats report 267's text word for word.
			var resourcePath268 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.268 - Operacoes - Venda - Vendas Diarias - Vendedor por Item.frx";
			var relatorioVO268 = new RelatorioVO
			{
				Id = 268,
				Descricao = "Vendas Diárias por Vendedor por Item",
				Titulo = "Vendas Diárias por Vendedor por Item",
				Path = "268.frx",
				Menu = Menus[4],
				Observacao = "Exibe o estoque de produtos por grupo."
			};
			AddRelatorio(resourcePath268, relatorioVO268);
			#endregion

			#region 269 - Operacoes - Entrega - Conferencia de Entrega
			// Menu is null. Conferencia is unaccented in the resource only.
			var resourcePath269 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.269 - Operacoes - Entrega - Conferencia de Entrega.frx";
			var relatorioVO269 = new RelatorioVO
			{
				Id = 269,
				Descricao = "Conferência de Entrega",
				Titulo = "Conferência de Entrega",
				Path = "269.frx",
				Menu = null,
				Observacao = "Exibe a Conferência de Entrega."
			};
			AddRelatorio(resourcePath269, relatorioVO269);
			#endregion

			#region 270 - Operacoes - Venda - Gráfico de Apuração de Lucros Mensal
			// This resource name contains accented characters, which must match the embedded file
			// name exactly.
			var resourcePath270 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.270 - Operacoes - Venda - Gráfico de Apuração de Lucros Mensal.frx";
			var relatorioVO270 = new RelatorioVO
			{
				Id = 270,
				Descricao = "Gráfico de Apuração de Lucros Mensal",
				Titulo = "Gráfico de Apuração de Lucros Mensal",
				Path = "270.frx",
				Menu = Menus[4],
				Observacao = "Exibe um gráfico com a apuração de lucros mensal das vendas realizadas."
			};
			AddRelatorio(resourcePath270, relatorioVO270);
			#endregion

			#region 271 - Operacoes - Financeiro - Contas a Receber - Listagem de Parcelas
			// Key 193. Listagem de Parcelas is the same in every field.
			var resourcePath271 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.271 - Operacoes - Financeiro - Contas a Receber - Listagem de Parcelas.frx";
			var relatorioVO271 = new RelatorioVO
			{
				Id = 271,
				Descricao = "Listagem de Parcelas",
				Titulo = "Listagem de Parcelas",
				Path = "271.frx",
				Menu = Menus[193],
				Observacao = "Exibe parcelas a receber."
			};
			AddRelatorio(resourcePath271, relatorioVO271);
			#endregion

			#region 272 - Consultas - Produto - Curva ABC Vendas - Valor
			// Key 4. It is the value version of report 94, which is by quantity.
			var resourcePath272 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.272 - Consultas - Produto - Curva ABC Vendas - Valor.frx";
			var relatorioVO272 = new RelatorioVO
			{
				Id = 272,
				Descricao = "Vendas Curva ABC Produtos - Valor",
				Titulo = "Vendas Curva ABC Produtos - Valor",
				Path = "272.frx",
				Menu = Menus[4],
				Observacao = "Exibe a curva ABC do valor de vendas dos produtos."
			};
			AddRelatorio(resourcePath272, relatorioVO272);
			#endregion

			#region 273 - Operacoes - Venda - Produtos Vendidos em Promocao
			// Key 4. Promocao is unaccented in the resource only.
			var resourcePath273 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.273 - Operacoes - Venda - Produtos Vendidos em Promocao.frx";
			var relatorioVO273 = new RelatorioVO
			{
				Id = 273,
				Descricao = "Produtos Vendidos em Promoção",
				Titulo = "Produtos Vendidos em Promoção",
				Path = "273.frx",
				Menu = Menus[4],
				Observacao = "Exibe as vendas de produtos em promoção."
			};
			AddRelatorio(resourcePath273, relatorioVO273);
			#endregion

			#region 274 - Operacoes - Venda - Vendas com Taxa de Garcom
			// Key 4. Garcom in the resource becomes Garçom in the titles.
			var resourcePath274 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.274 - Operacoes - Venda - Vendas com Taxa de Garcom.frx";
			var relatorioVO274 = new RelatorioVO
			{
				Id = 274,
				Descricao = "Vendas com Taxa de Garçom",
				Titulo = "Vendas com Taxa de Garçom",
				Path = "274.frx",
				Menu = Menus[4],
				Observacao = "Exibe as vendas com taxa de garçom."
			};
			AddRelatorio(resourcePath274, relatorioVO274);
			#endregion

			#region 275 - Operacoes - Venda - Produtos Vendidos em Promocao Scanntech
			// Key 4. It differs from report 273 only by the Scanntech suffix.
			var resourcePath275 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.275 - Operacoes - Venda - Produtos Vendidos em Promocao Scanntech.frx";
			var relatorioVO275 = new RelatorioVO
			{
				Id = 275,
				Descricao = "Produtos Vendidos em Promoção Scanntech",
				Titulo = "Produtos Vendidos em Promoção Scanntech",
				Path = "275.frx",
				Menu = Menus[4],
				Observacao = "Exibe as vendas de produtos em promoção Scanntech."
			};
			AddRelatorio(resourcePath275, relatorioVO275);
			#endregion

			#region 10000 - Cadastros - Pais.frx
			// The number 10000 sits well outside the 1–275 run used by the other reports, so it
			// cannot collide with any of them.
			var resourcePath10000 = "PelnoDex.Resources.Resources.PelnoDex.Relatorios.10000 - Cadastros - Pais.frx";
			var relatorioVO10000 = new RelatorioVO
			{
				Id = 10000,
				Descricao = "Relatório de País",
				Titulo = "País",
				Path = "10000.frx",
				Menu = Menus[167]
			};
			// This is the last registration. When it returns, both indexes hold every entry above,
			// and any number not listed here stays absent.
			AddRelatorio(resourcePath10000, relatorioVO10000);
			#endregion


		}
	}
}
