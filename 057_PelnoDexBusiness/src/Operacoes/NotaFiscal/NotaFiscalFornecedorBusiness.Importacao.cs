/*
 * Imports a supplier's NF-e (a Brazilian electronic invoice) that has already been downloaded and
 * parsed. It stores it as an incoming supplier invoice with one item per NF-e detail line, inside
 * a single entity-manager transaction. The sender is matched by CPF/CNPJ, or created as a person
 * with its supplier, address and phone records. An existing invoice with the same company, sender,
 * model, series and number blocks the import unless it is cancelled. Each item is matched to a
 * product packaging. Its taxes come from the product's tax rule or, for unmatched items, straight
 * from the XML. The header totals are then taken from the saved items. After commit, the XML is
 * written to disk, and any failure there is ignored.
 */
using System;
using System.Linq.Expressions;

using Veltatec.Base.Utils;
using Veltatec.Base.Validators;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using Veltatec.NFe.Client.Results;
using Veltatec.NFe.Model.InfNFe;
using Veltatec.NFe.Model.InfNFe.Detalhe;
using Veltatec.NFe.Model.InfNFe.Detalhe.Tributacao;
using Veltatec.NFe.Model.InfNFe.Detalhe.Tributacao.Federal;
using Veltatec.NFe.Model.InfNFe.Identificacao;

using PelnoDex.Business.Cadastros.EFD;
using PelnoDex.Business.Cadastros.Pessoa;
using PelnoDex.Business.Cadastros.Produto;
using PelnoDex.Business.Preferencias.Empresa.Cadastro;
using PelnoDex.Business.Preferencias.Empresa.EFD;
using PelnoDex.Business.Utils;
using PelnoDex.Core;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.EFD;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Fornecedor;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Transportadora;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor;
using PelnoDex.Domain.Enums.NotaFiscal;
using PelnoDex.Domain.Enums.Pessoa;
using Dapper;
using PelnoDex.Business.Operacoes.NotaFiscal;
using PelnoDex.Domain.Enums;
using PelnoDex.Business.Exceptions;
using Veltatec.NFe.Model.InfNFe.Detalhe.Tributacao.Estadual;

namespace PelnoDex.Business.Operacoes.NotaFiscal
{
	public static partial class NotaFiscalFornecedorBusiness
	{
		/// <summary>
		/// Runs all database work in one transaction: any exception inside it, from validation, a
		/// missing tax rule, an ISSQN item or billing, rolls back every record created so far and
		/// is rethrown. This includes any person, supplier and address rows. The XML is written to
		/// disk only after a successful commit, since notaFiscalFornecedor is non-null only then.
		/// </summary>
		public static void ImportarNotaFiscal(EmpresaVO empresa, UsuarioVO usuario, NFeDistDFeDownloadResult downloadNFeResult, string serverPath, NotaFiscalFornecedorImportarArgs importarArgs, bool isSubstituirReferenciaPadrao, bool isDesconsiderarIcmsDesoneradoNoCalculo)
		{
			// A null download result, or a parsed invoice with no identification or no detail
			// list, fails before any transaction is opened.
			infNFe infNFe = downloadNFeResult?.infNFe;
			if (infNFe?.ide == null || infNFe?.det == null)
			{
				throw new InvalidOperationException("nfeProc inválido.");
			}

			ide ide = infNFe.ide;
			// The NF-e model enum is cast to its number and later passed to GetModelo as a string,
			// so the model table is keyed by that number in text form.
			int typeNFe = (int)infNFe.ide.mod;
			string serie = Convert.ToString(ide.serie);
			// The invoice number is kept as a double because the duplicate lookup below compares
			// it with the stored Numero.
			double numeroNF = ConvertibleUtils.ToDouble(ide.nNF);
			// Company emitters carry a CNPJ and individuals a CPF. An empty CNPJ falls back to the
			// CPF, and the resulting length (14 or 11) later picks legal-entity or individual
			// handling.
			string pessoaCpfCnpjRemetente = StringUtils.IsEmpty(infNFe.emit.CNPJ) ? infNFe.emit.CPF : infNFe.emit.CNPJ;
			bool isAvulsa = infNFe.avulsa != null;
			string observacaoNotaFiscalFornecedor = infNFe.infAdic?.infCpl;
			// The access key is the Id attribute with every non-digit character stripped.
			string chaveNotaFiscalFornecedor = StringUtils.OnlyNumericChars(infNFe.Id);
			// Only the first detail line is read here. If it has no product or CFOP, the header
			// CFOP lookup uses 5102. Each item later gets its own CFOP.
			string cfop = Convert.ToString(infNFe.det[0]?.prod?.CFOP ?? 5102);

			NotaFiscalFornecedorVO notaFiscalFornecedor = null;
			using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity))) {
				try {
					em.BeginTransaction();

					NotaFiscalModeloVO modelo = NotaFiscalFornecedorBusiness.GetModelo(em, Convert.ToString(typeNFe));
					EfdCfopVO cfopVO = NotaFiscalFornecedorBusiness.GetCfopSPED(em, cfop);
					// Formatted once and reused twice: for the phone of a newly created person and
					// for the phone lookup that runs for every sender further down.
					string foneEmitentePadrao = FormaterUtils.FormatInteger(infNFe.emit.enderEmit.fone);

					// An unknown sender gets a full registration: the person, its legal or
					// individual record, a supplier row, a default commercial address and, when
					// the XML has one, a commercial phone.
					PessoaVO pessoa = PessoaBusiness.GetPessoaByCpfCnpj(em, pessoaCpfCnpjRemetente);
					if (pessoa == null) {
						pessoa = new PessoaVO();
						pessoa.CpfCnpj = pessoaCpfCnpjRemetente;
						pessoa.NomeRazao = infNFe.emit.xNome;
						pessoa.ApelidoFantasia = infNFe.emit.xFant;
						pessoa.RgIe = infNFe.emit.IE;
						// A 14-character document is a CNPJ and gives "J". Anything else, normally
						// an 11-digit CPF, gives "F". The same length test chooses the subtype
						// record saved just below.
						pessoa.TipoPessoa = pessoa.CpfCnpj.Length == 14 ? "J" : "F";
						pessoa.IndicadorIe = PessoaIndicadorIeEnum.ICMSPagamentoAVista;
						pessoa.DataInclusao = DateTime.Now;
						pessoa.DataAlteracao = DateTime.Now;
						// The person must be saved before the records below, because each of them
						// references it.
						em.Save(pessoa);

						if (pessoa.CpfCnpj.Length == 14) {
							PessoaJuridicaVO pessoaJuridica = new PessoaJuridicaVO();
							pessoaJuridica.Pessoa = pessoa;
							pessoaJuridica.InscricaoMunicipal = infNFe.emit.IM;
							em.Save(pessoaJuridica);
						}
						else {
							PessoaFisicaVO pessoaFisica = new PessoaFisicaVO();
							pessoaFisica.Pessoa = pessoa;
							em.Save(pessoaFisica);
						}

						FornecedorVO fornecedorNovo = new FornecedorVO();
						fornecedorNovo.Pessoa = pessoa;
						em.Save(fornecedorNovo);

						PessoaEnderecoVO enderecoPadrao = new PessoaEnderecoVO();
						enderecoPadrao.Pessoa = pessoa;
						enderecoPadrao.Cep = infNFe.emit.enderEmit.CEP;
						// The street is cut to 60 characters and the number to 10, so that long
						// XML values fit the address fields. The same limits are used wherever an
						// address is filled from the XML.
						enderecoPadrao.Descricao = StringUtils.Left(infNFe.emit.enderEmit.xLgr, 60);
						enderecoPadrao.Numero = StringUtils.Left(infNFe.emit.enderEmit.nro, 10);
						enderecoPadrao.Padrao = true;
						enderecoPadrao.Municipio = PessoaBusiness.GetMunicipioByIBGE(em, ConvertibleUtils.ToDouble(infNFe.emit.enderEmit.cMun));
						enderecoPadrao.Bairro = PessoaBusiness.GetOrCadastraBairroByNome(em, infNFe.emit.enderEmit.xBairro);
						enderecoPadrao.EnderecoTipo = PessoaBusiness.GetEnderecoTipoByCodigo(em, (double)EnderecoTipoEnum.Comercial);
						em.Save(enderecoPadrao);

						// No phone record is created when the XML has no phone element, but the
						// phone check after the address block still runs for this person.
						if (infNFe.emit.enderEmit.fone != null) {
							PessoaFoneVO foneEmitente = new PessoaFoneVO();
							foneEmitente.Pessoa = pessoa;
							foneEmitente.FoneTipo = PessoaBusiness.GetFoneTipoByCodigo((double)FoneTipoEnum.Comercial);
							foneEmitente.Fone = foneEmitentePadrao;
							em.Save(foneEmitente);
						}
					}
					else {
						// For a known person, a supplier row is looked up by person id and created
						// only if none exists. The same person can therefore be reused without
						// duplicating the supplier.
						FornecedorVO newFornecedor = new FornecedorVO();
						newFornecedor = EntityUtils.GetEntityByCriteria(em, newFornecedor,
							ExpressionList.New(() => newFornecedor.Id),
							DetachedCriteria.New(() => newFornecedor.Pessoa.Id == pessoa.Id));
						if (newFornecedor == null) {
							newFornecedor = new FornecedorVO();
							newFornecedor.Pessoa = pessoa;
							em.Save(newFornecedor);
						}

						// The state registration from the XML overwrites the stored one, but only
						// when the XML actually has a value. Only the RgIe column is saved.
						if (!StringUtils.IsEmpty(infNFe.emit.IE)) {
							pessoa.RgIe = infNFe.emit.IE;
							em.Save(pessoa,
								() => pessoa.RgIe);
						}

						// For a CNPJ sender, the municipal registration is updated only when the
						// XML has one. A CPF sender only has its individual record ensured. A
						// 14-character document with an empty IM changes neither subtype.
						if (pessoaCpfCnpjRemetente.Length == 14 && !StringUtils.IsEmpty(infNFe.emit.IM)) {
							PessoaJuridicaVO pessoaJuridica = PessoaBusiness.GetPessoaJuridicaByCpfCnpj(em, pessoaCpfCnpjRemetente)
								?? new PessoaJuridicaVO();
							pessoaJuridica.InscricaoMunicipal = infNFe.emit.IM;
							pessoaJuridica.Pessoa = pessoa;
							em.Save(pessoaJuridica,
								() => pessoaJuridica.Pessoa,
								() => pessoaJuridica.InscricaoMunicipal);
						}
						else if (pessoaCpfCnpjRemetente.Length == 11) {
							PessoaFisicaVO pessoaFisica = PessoaBusiness.GetPessoaFisicaByCpfCnpj(em, pessoaCpfCnpjRemetente)
								?? new PessoaFisicaVO();
							pessoaFisica.Pessoa = pessoa;
							em.Save(pessoaFisica,
								() => pessoaFisica.Pessoa);
						}
					}

					// Runs for new and existing senders alike. If no default address exists, one
					// is built from the XML. Otherwise only its empty or null fields are filled,
					// and each is saved on its own column, so data already stored is never
					// replaced by XML data.
					PessoaEnderecoVO enderecoEmitente = PessoaBusiness.GetFullEnderecoPadrao(em, pessoa);
					if (enderecoEmitente == null) {
						PessoaEnderecoVO enderecoEmitenteNew = new PessoaEnderecoVO();
						enderecoEmitenteNew.Pessoa = pessoa;
						enderecoEmitenteNew.Cep = infNFe.emit.enderEmit.CEP;
						enderecoEmitenteNew.Descricao = StringUtils.Left(infNFe.emit.enderEmit.xLgr, 60);
						enderecoEmitenteNew.Numero = StringUtils.Left(infNFe.emit.enderEmit.nro, 10);
						enderecoEmitenteNew.Padrao = true;
						enderecoEmitenteNew.Municipio = PessoaBusiness.GetMunicipioByIBGE(em, ConvertibleUtils.ToDouble(infNFe.emit.enderEmit.cMun));
						enderecoEmitenteNew.Bairro = PessoaBusiness.GetOrCadastraBairroByNome(em, infNFe.emit.enderEmit.xBairro);
						enderecoEmitenteNew.EnderecoTipo = PessoaBusiness.GetEnderecoTipoByCodigo(em, (double)EnderecoTipoEnum.Comercial);
						em.Save(enderecoEmitenteNew);
						enderecoEmitente = enderecoEmitenteNew;
					}
					else {
						if (StringUtils.IsEmpty(enderecoEmitente.Cep)) {
							enderecoEmitente.Cep = infNFe.emit.enderEmit.CEP;
							em.Save(enderecoEmitente,
								() => enderecoEmitente.Cep);
						}
						if (StringUtils.IsEmpty(enderecoEmitente.Descricao)) {
							enderecoEmitente.Descricao = StringUtils.Left(infNFe.emit.enderEmit.xLgr, 60);
							em.Save(enderecoEmitente,
								() => enderecoEmitente.Descricao);
						}
						if (StringUtils.IsEmpty(enderecoEmitente.Numero)) {
							enderecoEmitente.Numero = StringUtils.Left(infNFe.emit.enderEmit.nro, 10);
							em.Save(enderecoEmitente,
								() => enderecoEmitente.Numero);
						}
						if (enderecoEmitente.Municipio == null) {
							enderecoEmitente.Municipio = PessoaBusiness.GetMunicipioByIBGE(em, ConvertibleUtils.ToDouble(infNFe.emit.enderEmit.cMun));
							em.Save(enderecoEmitente,
								() => enderecoEmitente.Municipio);
						}
						if (enderecoEmitente.Bairro == null) {
							enderecoEmitente.Bairro = PessoaBusiness.GetOrCadastraBairroByNome(em, infNFe.emit.enderEmit.xBairro);
							em.Save(enderecoEmitente,
								() => enderecoEmitente.Bairro);
						}
						if (enderecoEmitente.EnderecoTipo == null) {
							enderecoEmitente.EnderecoTipo = PessoaBusiness.GetEnderecoTipoByCodigo(em, (double)EnderecoTipoEnum.Comercial);
							em.Save(enderecoEmitente,
								() => enderecoEmitente.EnderecoTipo);
						}
					}

					// The formatted phone is stored as the default only if this person does not
					// already have that number, so importing further invoices from the same sender
					// does not add duplicate phones.
					PessoaFoneVO foneEmitenteFormatado = PessoaBusiness.GetFoneByNumero(em, pessoa, foneEmitentePadrao);
					if (foneEmitenteFormatado == null) {
						PessoaBusiness.SalvarFoneComoPadrao(em, pessoa, foneEmitentePadrao);
					}

					// The company's default address is needed later to compare its state with the
					// sender's when choosing an in-state or out-of-state entry CFOP.
					PessoaEnderecoVO enderecoPadraoEmpresa = PessoaBusiness.GetEnderecoPadrao(em, empresa.PessoaJuridica.Pessoa);

					notaFiscalFornecedor = new NotaFiscalFornecedorVO();
					// The duplicate check matches company, sender, model, series and number. It
					// does not use the access key.
					notaFiscalFornecedor = EntityUtils.GetEntityByCriteria(em, notaFiscalFornecedor,
						NotaFiscalFornecedorExpressionList,
						DetachedCriteria.New(
							() => notaFiscalFornecedor.Empresa.Id == empresa.Id,
							() => notaFiscalFornecedor.Pessoa.Id == pessoa.Id,
							() => notaFiscalFornecedor.Modelo.Id == modelo.Id,
							() => notaFiscalFornecedor.Serie == serie,
							() => notaFiscalFornecedor.Numero == numeroNF));
					// A match that is cancelled is allowed through and is handed to
					// IniciarNotaFornecedor as the existing invoice. Any other state throws and
					// rolls the transaction back.
					if (notaFiscalFornecedor != null) {
						if (notaFiscalFornecedor.Estado != NotaFiscalFornecedorEstado.Cancelada) {
							throw new NotaFiscalFornecedorJaImportadaException("Esta nota já existe e não está cancelada para ser atualizada com o XML.");
						}
					}

					DateTime dataEmissao;
					// Newer layouts carry a combined date-time (dhEmi/dhSaiEnt), and older ones
					// carry separate date and time fields. The combined field wins whenever it is
					// non-empty.
					if (!StringUtils.IsEmpty(ide.dhEmi)) {
						dataEmissao = ParseDateFromTNFe(ide.dhEmi);
					}
					else {
						dataEmissao = ParseDateFromTNFe(ide.dEmi);
					}

					DateTime dataSaida;
					if (!StringUtils.IsEmpty(ide.dhSaiEnt)) {
						dataSaida = ParseDateFromTNFe(ide.dhSaiEnt);
					}
					else {
						dataSaida = ParseDateFromTNFe(ide.dSaiEnt);
					}

					TimeSpan horaSaida;
					// The time comes from the same combined field as the date when it is present.
					// Otherwise it comes from the separate hSaiEnt field.
					if (!StringUtils.IsEmpty(ide.dhSaiEnt)) {
						horaSaida = ParseTimeFromTNFe(ide.dhSaiEnt);
					}
					else {
						horaSaida = ParseTimeFromTNFe(ide.hSaiEnt);
					}

					// The recipient CNPJ must equal the company's CNPJ exactly as stored strings.
					// This check comes after the sender records were saved, so a mismatch rolls
					// those back too.
					if (empresa.PessoaJuridica.Pessoa.CpfCnpj != infNFe.dest.CNPJ) {
						throw new Exception("O CNPJ do destinatário da nota fiscal é diferente do CNPJ da empresa.");
					}

					notaFiscalFornecedor = IniciarNotaFornecedor(em, new NotaFiscalFornecedorArgs {
						Empresa = empresa,
						Usuario = usuario,
						Pessoa = pessoa,
						Modelo = modelo,
						Serie = serie,
						Numero = numeroNF,
						CpfCnpj = pessoaCpfCnpjRemetente,
						Chave = chaveNotaFiscalFornecedor,
						Cfop = cfopVO,
						DataEmissao = dataEmissao,
						DataLancamento = DateTime.Now,
						DataSaida = dataSaida,
						HoraSaida = horaSaida,
						NotaFiscalFornecedor = notaFiscalFornecedor,
						IsAvulsa = isAvulsa
					});
					notaFiscalFornecedor.Observacao = observacaoNotaFiscalFornecedor;
					// The purpose code is converted through its integer value into the
					// application's own enum.
					notaFiscalFornecedor.Finalidade = EnumUtils.GetEnumByValue<FinalidadeNFeEnum>((int)ide.finNFe);

					// Both company preferences are read once, before the loop, and shape how every
					// item is matched to a product.
					bool isCadastrarProdutoImportacaoXml = PreferenciaEmpresaEstoqueBusiness.IsCadastrarProdutoImportacaoXml(em, empresa);
					bool isDesconsiderarReferenciaFornecedorImportacao = PreferenciaEmpresaEFDBusiness.IsDesconsiderarReferenciaFornecedorImportacao(em, empresa);

					// The supplier's flag decides whether a reference match is accepted for items
					// that carry a valid EAN. It is false when no supplier row is found.
					FornecedorVO fornecedor = new FornecedorVO();
					fornecedor = EntityUtils.GetEntityByCriteria(em, fornecedor,
						ExpressionList.New(
							() => fornecedor.IsNaoConsiderarReferenciaTendoEan),
						DetachedCriteria.New(
							() => fornecedor.Pessoa.Id == pessoa.Id));
					bool isNaoConsiderarReferenciaTendoEanFornecedor = fornecedor?.IsNaoConsiderarReferenciaTendoEan ?? false;

					// Matching order per item. With no EAN: match by supplier reference, unless
					// the company disregards supplier references. With a valid EAN: match by EAN,
					// then by reference unless the supplier flag forbids it, then register a new
					// product if the preference allows it. With an invalid EAN: as with no EAN. If
					// none of these matches, the item becomes a not-registered item.
					foreach (det detalheNFe in infNFe.det) {
						string codigoEanItemNF = detalheNFe.prod?.cEAN;
						string referenciaItemNF = detalheNFe.prod?.cProd;
						string unidadeItemNF = detalheNFe.prod?.uCom;

						// Stays null unless an existing packaging is matched. Only a non-null
						// value sends the item through tax-rule calculation below.
						ProdutoEmbalagemVO produtoEmbalagem = null;

						NotaFiscalFornecedorItemBaseVO notaFiscalFornecedorItem;
						if (string.IsNullOrEmpty(codigoEanItemNF)) {
							ProdutoEmbalagemVO produtoEmbalagemByReferencia = null;
							if (!isDesconsiderarReferenciaFornecedorImportacao) {
								produtoEmbalagemByReferencia = ProdutoBusiness.GetProdutoEmbalagemByReferencia(em, empresa, pessoa, referenciaItemNF);
							}

							if (produtoEmbalagemByReferencia != null) {
								notaFiscalFornecedorItem = new NotaFiscalFornecedorItemVO {
									ProdutoEmbalagem = produtoEmbalagemByReferencia
								};
								produtoEmbalagem = produtoEmbalagemByReferencia;
								// With no usable EAN in the XML, the item takes the EAN of the
								// packaging found by reference.
								notaFiscalFornecedorItem.Ean = produtoEmbalagemByReferencia.Ean;
							}
							else {
								notaFiscalFornecedorItem = new NotaFiscalFornecedorItemNaoCadastradoVO {
								};
							}
						}
						else {
							if (ValidatorHelper.ValidarEan(codigoEanItemNF)) {
								ProdutoEmbalagemVO produtoEmbalagem2 = ProdutoBusiness.GetProdutoEmbalagemByEan(em, empresa, codigoEanItemNF);
								if (produtoEmbalagem2 != null) {
									notaFiscalFornecedorItem = new NotaFiscalFornecedorItemVO {
										ProdutoEmbalagem = produtoEmbalagem2
									};
									produtoEmbalagem = produtoEmbalagem2;
								}
								else {
									// This reference fallback runs whether or not the company
									// preference to disregard supplier references is set. Only the
									// supplier's own flag can reject its result.
									produtoEmbalagem2 = ProdutoBusiness.GetProdutoEmbalagemByReferencia(em, empresa, pessoa, referenciaItemNF);
									if (produtoEmbalagem2 != null && !isNaoConsiderarReferenciaTendoEanFornecedor) {
										notaFiscalFornecedorItem = new NotaFiscalFornecedorItemVO {
											ProdutoEmbalagem = produtoEmbalagem2
										};
										produtoEmbalagem = produtoEmbalagem2;
									}
									else {
										if (isCadastrarProdutoImportacaoXml) {
											// A newly registered packaging is linked to the item
											// but not to produtoEmbalagem. Its taxes are therefore
											// copied from the XML by the unregistered branch
											// further down.
											produtoEmbalagem2 = CadastrarProdutoEmbalagemDynamicTNFe(em, empresa, detalheNFe.prod, codigoEanItemNF, unidadeItemNF, pessoa, importarArgs);
											notaFiscalFornecedorItem = new NotaFiscalFornecedorItemVO {
												ProdutoEmbalagem = produtoEmbalagem2
											};
										}
										else {
											notaFiscalFornecedorItem = new NotaFiscalFornecedorItemNaoCadastradoVO {
											};
										}
									}
								}

								// Every packaging reached through a valid EAN, whether found or
								// newly created, gets a supplier reference when it lacks one. Its
								// product and the packaging are also marked active and saved on
								// those two columns only.
								if (produtoEmbalagem2 != null) {
									ProdutoReferenciaVO exists = ProdutoBusiness.GetProdutoReferencia(em, empresa, pessoa, produtoEmbalagem2, referenciaItemNF, isSubstituirReferenciaPadrao);
									if (exists == null) {
										ProdutoBusiness.CadastrarProdutoReferencia(em, produtoEmbalagem2.Produto, pessoa, produtoEmbalagem2, referenciaItemNF, isSubstituirReferenciaPadrao);
									}
									produtoEmbalagem2.Produto.MakeLoaded();
									produtoEmbalagem2.MakeLoaded();
									produtoEmbalagem2.Produto.Ativo = true;
									produtoEmbalagem2.IsInativo = false;
									em.Save(produtoEmbalagem2.Produto,
										() => produtoEmbalagem2.Produto.Ativo);
									em.Save(produtoEmbalagem2,
										() => produtoEmbalagem2.IsInativo);
								}

								// Items with a valid EAN keep the EAN from the XML, including
								// items that stay unregistered.
								notaFiscalFornecedorItem.Ean = codigoEanItemNF;
							}
							else {
								ProdutoEmbalagemVO produtoEmbalagemByReferencia = null;
								if (!isDesconsiderarReferenciaFornecedorImportacao) {
									produtoEmbalagemByReferencia = ProdutoBusiness.GetProdutoEmbalagemByReferencia(em, empresa, pessoa, detalheNFe.prod.cProd);
								}

								if (produtoEmbalagemByReferencia != null) {
									notaFiscalFornecedorItem = new NotaFiscalFornecedorItemVO {
										ProdutoEmbalagem = produtoEmbalagemByReferencia
									};
									produtoEmbalagem = produtoEmbalagemByReferencia;
									notaFiscalFornecedorItem.Ean = produtoEmbalagemByReferencia.Ean;
								}
								else {
									notaFiscalFornecedorItem = new NotaFiscalFornecedorItemNaoCadastradoVO {
									};
								}
							}
						}

						// The preference is queried once per item. NCM and CEST are updated only
						// for matched products whose XML item has an NCM.
						if (PreferenciaEmpresaEFDBusiness.IsAtualizarNcmCestAoImportarNFFornecedor(em, empresa)) {
							if (produtoEmbalagem != null && !StringUtils.IsEmpty(detalheNFe.prod.NCM)) {
								NotaFiscalFornecedorBusiness.AtualizarNCM_Cest(em, produtoEmbalagem.Produto, detalheNFe.prod);
							}
						}

						notaFiscalFornecedorItem.nItem = detalheNFe.nItem;
						notaFiscalFornecedorItem.NotaFiscalFornecedor = notaFiscalFornecedor;
						EfdCfopVO cfopItem = NotaFiscalFornecedorBusiness.GetCfopSPED(em, FormaterUtils.FormatInteger(detalheNFe.prod.CFOP));
						notaFiscalFornecedorItem.Cfop = cfopItem;
						notaFiscalFornecedorItem.Descricao = detalheNFe.prod.xProd;
						notaFiscalFornecedorItem.CodigoProduto = detalheNFe.prod.cProd;
						notaFiscalFornecedorItem.Unidade = unidadeItemNF;
						notaFiscalFornecedorItem.Ncm = detalheNFe.prod.NCM;
						notaFiscalFornecedorItem.Quantidade = ConvertibleUtils.ToDecimal(detalheNFe.prod.qCom);
						notaFiscalFornecedorItem.ValorUnitarioBruto = ConvertibleUtils.ToDecimal(detalheNFe.prod.vUnCom);
						// When this argument is set, the taxable quantity and taxable unit price
						// replace the commercial ones. For example, 2 boxes at 60.00 in commercial
						// units could become 24 units at 5.00.
						if (importarArgs.IsConsiderarQtdTributavelNFFornecedor) {
							decimal qTrib = ConvertibleUtils.ToDecimal(detalheNFe.prod.qTrib);
							notaFiscalFornecedorItem.Quantidade = qTrib;
							notaFiscalFornecedorItem.ValorUnitarioBruto = ConvertibleUtils.ToDecimal(detalheNFe.prod.vUnTrib);
						}
						notaFiscalFornecedorItem.DescontoValor = ConvertibleUtils.ToDecimal(detalheNFe.prod.vDesc);
						notaFiscalFornecedorItem.ValorTotalBruto = ConvertibleUtils.ToDecimal(detalheNFe.prod.vProd);
						notaFiscalFornecedorItem.FreteValor = ConvertibleUtils.ToDecimal(detalheNFe.prod.vFrete);
						notaFiscalFornecedorItem.SeguroValor = ConvertibleUtils.ToDecimal(detalheNFe.prod.vSeg);
						notaFiscalFornecedorItem.OutrasDespesas = ConvertibleUtils.ToDecimal(detalheNFe.prod.vOutro);
						// The net total is the gross product value minus the discount. Freight,
						// insurance and other charges are kept apart from it.
						notaFiscalFornecedorItem.ValorTotalLiquido = notaFiscalFornecedorItem.ValorTotalBruto - notaFiscalFornecedorItem.DescontoValor;

						decimal valorUnitarioLiquido = 0M;
						// Example: a gross value of 100.00, a discount of 10.00 and a quantity of
						// 7 give a net total of 90.00 and a unit value of 90/7 = 12.857, rounded
						// to 12.86. A zero or negative quantity leaves the unit value at 0.
						if (notaFiscalFornecedorItem.Quantidade > 0) {
							valorUnitarioLiquido = MathUtils.Round(notaFiscalFornecedorItem.ValorTotalLiquido / notaFiscalFornecedorItem.Quantidade, 2);
						}
						notaFiscalFornecedorItem.ValorUnitarioLiquido = valorUnitarioLiquido;

						imposto impostoNFe = detalheNFe.imposto;
						// Service items (ISSQN) make the whole import fail and roll back.
						if (impostoNFe.ISSQN != null) {
							throw new Exception("Esta NFe possui serviços (ISSQN). Portante não pode ser importada como uma Nota Fiscal de Fornecedor.");
						}

						ICMSBasico tipoICMS = impostoNFe.ICMS?.TipoICMS;
						// The exempted ICMS is stored per item only when it counts in the
						// calculation. The header total is handled the same way after the loop.
						if (!isDesconsiderarIcmsDesoneradoNoCalculo) {
							notaFiscalFornecedorItem.IcmsDesoneradoValor = ConvertibleUtils.ToDecimal(tipoICMS?.GetvICMSDeson() ?? 0);
						}

						// Matched products must have a tax rule, and both the sender's and the
						// company's default addresses must have a municipality, or the import
						// fails. These checks apply only to matched products.
						if (produtoEmbalagem != null) {
							RegraTributariaVO regraTributariaNota = TributacaoBusiness.GetRegraTributariaCorretaImportacaoNFeFornecedor(em, empresa, produtoEmbalagem, notaFiscalFornecedorItem.Cfop, pessoa);
							if (regraTributariaNota == null) {
								throw new Exception($"A embalagem [{produtoEmbalagem.Id:0} - {produtoEmbalagem.Descricao}] não possui regra tributária. É necessário preencher uma regra tributaria para todas as embalagens cadastradas.");
							}

							if (enderecoEmitente.Municipio == null) {
								throw new Exception("O emitente não possui município no endereço padrão.");
							}

							if (enderecoPadraoEmpresa.Municipio == null) {
								throw new Exception("A empresa não possui município no endereço padrão.");
							}

							// The rule's out-of-state entry CFOP is used when the two
							// municipalities' state abbreviations differ and the rule defines one.
							// Otherwise the in-state entry CFOP replaces the CFOP read from the
							// XML.
							if (enderecoEmitente.Municipio.Sigla != enderecoPadraoEmpresa.Municipio.Sigla && regraTributariaNota.CfopEntradaFora != null) {
								notaFiscalFornecedorItem.Cfop = regraTributariaNota.CfopEntradaFora;
							}
							else {
								notaFiscalFornecedorItem.Cfop = regraTributariaNota.CfopEntrada;
							}

							// The first calculation applies the rule's entry rates to the net
							// total. Its discount is 0 because the net total already excludes the
							// discount.
							TributacaoArgs tributacaoArgs = new TributacaoArgs();
							tributacaoArgs.PrecoInicial = notaFiscalFornecedorItem.ValorTotalLiquido;
							tributacaoArgs.ImpostoFreteValor = notaFiscalFornecedorItem.FreteValor;
							tributacaoArgs.ImpostoOutrasDespesasValor = notaFiscalFornecedorItem.OutrasDespesas;
							tributacaoArgs.ImpostoDescontosValor = 0M;
							tributacaoArgs.ImpostoIcmsPercentual = regraTributariaNota.AliquotaIcmsEntrada;
							tributacaoArgs.ImpostoReducaoIcmsPercentual = regraTributariaNota.AliquotaReducaoIcmsEntrada;
							tributacaoArgs.ImpostoIcmsCreditoStPercentual = regraTributariaNota.AliquotaIcmsStCreditoEntrada;
							tributacaoArgs.ImpostoIcmsStPercentual = regraTributariaNota.AliquotaIcmsStEntrada;
							tributacaoArgs.ImpostoMvaStPercentual = regraTributariaNota.MvaEntrada;
							tributacaoArgs.ImpostoReducaoIcmsStPercentual = regraTributariaNota.AliquotaReducaoIcmsStEntrada;
							tributacaoArgs.ImpostoIpiPercentual = regraTributariaNota.AliquotaIpiEntrada;
							tributacaoArgs.ImpostoPisPercentual = regraTributariaNota.AliquotaPisEntrada;
							tributacaoArgs.ImpostoCofinsPercentual = regraTributariaNota.AliquotaCofinsEntrada;
							tributacaoArgs.RegimeFiscal = PreferenciaEmpresaEFDBusiness.GetRegimeFiscal(em, empresa, false).Id;
							TributacaoResult tributacaoResult = TributacaoBusiness.CalcularValores(tributacaoArgs);

							notaFiscalFornecedorItem.RegraTributaria = regraTributariaNota;

							EfdCstIcmsVO cstIcmsNota;
							// The rule's entry CST wins. Without one, the CST or CSOSN from the
							// XML is padded to three digits and looked up, and a code that is not
							// found fails the import.
							if (regraTributariaNota.CstIcmsEntrada == null) {
								cstIcmsNota = EfdBusiness.GetCstIcms(em, StringUtils.PadLeftZero(tipoICMS?.GetCST() ?? tipoICMS?.GetCSOSN(), 3));
							}
							else {
								cstIcmsNota = regraTributariaNota.CstIcmsEntrada;
							}
							if (cstIcmsNota == null) {
								throw new Exception("O CST ICMS está inválido.");
							}
							notaFiscalFornecedorItem.CstIcms = cstIcmsNota;

							// With the rule set to use the invoice's ICMS, the XML values are
							// taken. A Simples Nacional sender gives its credit rate and value,
							// with no reduction and a base derived by CalcularBaseICMS. Otherwise
							// the rule's rates and the first calculation's base and value are
							// used.
							if (regraTributariaNota.IsUsarIcmsNotaEntrada) {
								if (tipoICMS?.IsSimplesNacional ?? false) {
									decimal pCredSN = tipoICMS?.GetpCredSN() ?? 0;
									decimal vCredICMSSN = tipoICMS?.GetvCredICMSSN() ?? 0;

									notaFiscalFornecedorItem.IcmsPercentual = pCredSN;
									notaFiscalFornecedorItem.ReducaoIcmsPercentual = 0M;
									notaFiscalFornecedorItem.BaseCalculoIcms = NotaFiscalFornecedorBusiness.CalcularBaseICMS(detalheNFe, pCredSN, vCredICMSSN);
									notaFiscalFornecedorItem.IcmsValor = vCredICMSSN;
								}
								else {
									notaFiscalFornecedorItem.IcmsPercentual = tipoICMS?.GetpICMS() ?? 0;
									notaFiscalFornecedorItem.ReducaoIcmsPercentual = tipoICMS?.GetpRedBC() ?? 0;
									notaFiscalFornecedorItem.BaseCalculoIcms = tipoICMS?.GetvBC() ?? 0;
									notaFiscalFornecedorItem.IcmsValor = tipoICMS?.GetvICMS() ?? 0;
								}
							}
							else {
								notaFiscalFornecedorItem.IcmsPercentual = regraTributariaNota.AliquotaIcmsEntrada;
								notaFiscalFornecedorItem.ReducaoIcmsPercentual = regraTributariaNota.AliquotaReducaoIcmsEntrada;
								notaFiscalFornecedorItem.BaseCalculoIcms = tributacaoResult.ImpostoBaseCalculoIcms;
								notaFiscalFornecedorItem.IcmsValor = tributacaoResult.ImpostoIcmsValor;
							}

							// With the rule set to use the invoice's ST, the XML values are
							// copied, and the ST credit fields take the XML's own pICMS and vICMS.
							// Otherwise the rule's rates and the first calculation's results are
							// used.
							if (regraTributariaNota.IsUsarIcmsStNotaEntrada) {
								notaFiscalFornecedorItem.IcmsStCreditoPercentual = tipoICMS?.GetpICMS() ?? 0;
								notaFiscalFornecedorItem.IcmsStCreditoValor = tipoICMS?.GetvICMS() ?? 0;
								notaFiscalFornecedorItem.MvaPercentual = tipoICMS?.GetpMVAST() ?? 0;
								notaFiscalFornecedorItem.IcmsStPercentual = tipoICMS?.GetpICMSST() ?? 0;
								notaFiscalFornecedorItem.ReducaoIcmsStPercentual = tipoICMS?.GetpRedBCST() ?? 0;
								notaFiscalFornecedorItem.BaseCalculoIcmsSt = tipoICMS?.GetvBCST() ?? 0;
								notaFiscalFornecedorItem.IcmsStValor = tipoICMS?.GetvICMSST() ?? 0;
							}
							else {
								notaFiscalFornecedorItem.IcmsStCreditoPercentual = regraTributariaNota.AliquotaIcmsStCreditoEntrada;
								notaFiscalFornecedorItem.IcmsStCreditoValor = tributacaoResult.ImpostoCreditoIcmsStValor;
								notaFiscalFornecedorItem.MvaPercentual = regraTributariaNota.MvaEntrada;
								notaFiscalFornecedorItem.IcmsStPercentual = regraTributariaNota.AliquotaIcmsStEntrada;
								notaFiscalFornecedorItem.ReducaoIcmsStPercentual = regraTributariaNota.AliquotaReducaoIcmsStEntrada;
								notaFiscalFornecedorItem.BaseCalculoIcmsSt = tributacaoResult.ImpostoBaseCalculoIcmsSt;
								notaFiscalFornecedorItem.IcmsStValor = tributacaoResult.ImpostoIcmsStValor;
							}

							notaFiscalFornecedorItem.FcpPercentual = tipoICMS?.GetpFCP() ?? 0;
							notaFiscalFornecedorItem.FcpValor = tipoICMS?.GetvFCP() ?? 0;
							notaFiscalFornecedorItem.FcpStPercentual = tipoICMS?.GetpFCPST() ?? 0;
							notaFiscalFornecedorItem.FcpStValor = tipoICMS?.GetvFCPST() ?? 0;

							// Other charges are replaced by the calculated value, which can differ
							// from the vOutro read earlier.
							notaFiscalFornecedorItem.OutrasDespesas = tributacaoResult.ImpostoOutrasDespesasValor;
							// ST is moved into other charges and every ST field is cleared. For
							// example, other charges of 10.00 and an XML vICMSST of 5.00 give
							// 15.00 with no ST on the item.
							if (regraTributariaNota.IsUsarStComoOutrasDespesasEntrada) {
								notaFiscalFornecedorItem.IcmsStValor = tipoICMS?.GetvICMSST() ?? 0;
								notaFiscalFornecedorItem.OutrasDespesas += notaFiscalFornecedorItem.IcmsStValor;
								notaFiscalFornecedorItem.IcmsStCreditoPercentual = 0M;
								notaFiscalFornecedorItem.IcmsStCreditoValor = 0M;
								notaFiscalFornecedorItem.IcmsStValor = 0M;
								notaFiscalFornecedorItem.MvaPercentual = 0M;
								notaFiscalFornecedorItem.IcmsStPercentual = 0M;
								notaFiscalFornecedorItem.ReducaoIcmsStPercentual = 0M;
								notaFiscalFornecedorItem.BaseCalculoIcmsSt = 0M;
								notaFiscalFornecedorItem.IcmsStValor = 0M;
							}

							// A second calculation reuses the same arguments with the item's final
							// CST and ICMS figures and with ICMS removed from the PIS/COFINS base.
							// Its results give the PIS, COFINS and IPI values below.
							tributacaoArgs.IsExcluirIcmsDaBaseCalculoPisCofins = true;
							tributacaoArgs.CstIcms = notaFiscalFornecedorItem.CstIcms.Id;
							tributacaoArgs.ImpostoIcmsPercentual = notaFiscalFornecedorItem.IcmsPercentual;
							tributacaoArgs.ImpostoReducaoIcmsPercentual = notaFiscalFornecedorItem.ReducaoIcmsPercentual;
							tributacaoArgs.ImpostoBaseCalculoIcms = notaFiscalFornecedorItem.BaseCalculoIcms;
							tributacaoArgs.ImpostoIcmsValor = notaFiscalFornecedorItem.IcmsValor;
							tributacaoResult = TributacaoBusiness.CalcularValores(tributacaoArgs);

							notaFiscalFornecedorItem.CstPis = regraTributariaNota.CstPisEntrada;
							notaFiscalFornecedorItem.BaseCalculoPis = tributacaoResult.ImpostoBaseCalculoPis;
							notaFiscalFornecedorItem.PisPercentual = regraTributariaNota.AliquotaPisEntrada;
							notaFiscalFornecedorItem.PisValor = tributacaoResult.ImpostoPisValor;

							notaFiscalFornecedorItem.CstCofins = regraTributariaNota.CstCofinsEntrada;
							notaFiscalFornecedorItem.BaseCalculoCofins = tributacaoResult.ImpostoBaseCalculoCofins;
							notaFiscalFornecedorItem.CofinsPercentual = regraTributariaNota.AliquotaCofinsEntrada;
							notaFiscalFornecedorItem.CofinsValor = tributacaoResult.ImpostoCofinsValor;

							notaFiscalFornecedorItem.CstIpi = regraTributariaNota.CstIpiEntrada;
							notaFiscalFornecedorItem.BaseCalculoIpi = tributacaoResult.ImpostoBaseCalculoIpi;
							notaFiscalFornecedorItem.IpiPercentual = regraTributariaNota.AliquotaIpiEntrada;
							notaFiscalFornecedorItem.IpiValor = tributacaoResult.ImpostoIpiValor;

							// The IPI base, rate and value from the XML replace the calculated
							// ones. Missing values become 0. The CST stays the rule's.
							if (regraTributariaNota.IsImportarIpiNotaEntrada) {
								IPI ipi = impostoNFe.IPI;
								notaFiscalFornecedorItem.BaseCalculoIpi = ipi?.GetvBC() ?? 0;
								notaFiscalFornecedorItem.IpiPercentual = ipi?.GetpIPI() ?? 0;
								notaFiscalFornecedorItem.IpiValor = ipi?.GetvIPI() ?? 0;
							}

							// The IPI value moves into other charges and its rate and value are
							// zeroed, while the IPI base is kept. For example, other charges of
							// 15.00 plus an IPI of 8.00 give 23.00.
							if (regraTributariaNota.IsSomaIpiOutrasDespesasEntrada) {
								notaFiscalFornecedorItem.OutrasDespesas += notaFiscalFornecedorItem.IpiValor;
								notaFiscalFornecedorItem.IpiPercentual = 0M;
								notaFiscalFornecedorItem.IpiValor = 0M;
							}

							int? orig = tipoICMS?.GetOrig();
							ProdutoVO produto = produtoEmbalagem.Produto;
							// When the XML gives an origin that differs from the product's stored
							// origin, the product is updated and only its Origem column is saved.
							if (orig.HasValue && produto != null && EnumUtils.GetValue(produto.Origem) != orig) {
								produto.Origem = EnumUtils.GetEnumByValue<OrigemMercadoriaEnum>(orig);
								em.Save(produto,
									() => produto.Origem);
							}
						}
						else {
							// Items with no matched packaging copy CST, rates, bases and values
							// directly from the XML's ICMS, PIS, COFINS, ST, FCP and IPI groups.
							// Missing PIS and COFINS CSTs default to "00", and a missing IPI CST
							// to "03".
							notaFiscalFornecedorItem.CstIcms = NotaFiscalFornecedorBusiness.GetCstIcmsEntradaByImpostoICMSNFe(em, tipoICMS);
							notaFiscalFornecedorItem.IcmsPercentual = tipoICMS.GetpICMS();
							notaFiscalFornecedorItem.ReducaoIcmsPercentual = tipoICMS.GetpRedBC();
							notaFiscalFornecedorItem.BaseCalculoIcms = tipoICMS.GetvBC();
							notaFiscalFornecedorItem.IcmsValor = tipoICMS.GetvICMS();

							PISBasico tipoPIS = impostoNFe.PIS?.TipoPIS;
							notaFiscalFornecedorItem.CstPis = EfdBusiness.GetCstPis(em, tipoPIS?.GetCST() ?? "00");
							notaFiscalFornecedorItem.BaseCalculoPis = tipoPIS?.GetvBC() ?? 0;
							notaFiscalFornecedorItem.PisPercentual = tipoPIS?.GetpPIS() ?? 0;
							notaFiscalFornecedorItem.PisValor = tipoPIS?.GetvPIS() ?? 0;

							COFINSBasico tipoCOFINS = impostoNFe.COFINS?.TipoCOFINS;
							notaFiscalFornecedorItem.CstCofins = EfdBusiness.GetCstCofins(em, tipoCOFINS?.GetCST() ?? "00");
							notaFiscalFornecedorItem.BaseCalculoCofins = tipoCOFINS?.GetvBC() ?? 0;
							notaFiscalFornecedorItem.CofinsPercentual = tipoCOFINS?.GetpCOFINS() ?? 0;
							notaFiscalFornecedorItem.CofinsValor = tipoCOFINS?.GetvCOFINS() ?? 0;

							notaFiscalFornecedorItem.IcmsStCreditoPercentual = tipoICMS?.GetpICMS() ?? 0;
							notaFiscalFornecedorItem.IcmsStCreditoValor = tipoICMS?.GetvICMS() ?? 0;
							notaFiscalFornecedorItem.MvaPercentual = tipoICMS?.GetpMVAST() ?? 0;
							notaFiscalFornecedorItem.IcmsStPercentual = tipoICMS?.GetpICMSST() ?? 0;
							notaFiscalFornecedorItem.ReducaoIcmsStPercentual = tipoICMS?.GetpRedBCST() ?? 0;
							notaFiscalFornecedorItem.BaseCalculoIcmsSt = tipoICMS?.GetvBCST() ?? 0;
							notaFiscalFornecedorItem.IcmsStValor = tipoICMS?.GetvICMSST() ?? 0;

							notaFiscalFornecedorItem.FcpPercentual = tipoICMS?.GetpFCP() ?? 0;
							notaFiscalFornecedorItem.FcpValor = tipoICMS?.GetvFCP() ?? 0;
							notaFiscalFornecedorItem.FcpStPercentual = tipoICMS?.GetpFCPST() ?? 0;
							notaFiscalFornecedorItem.FcpStValor = tipoICMS?.GetvFCPST() ?? 0;

							IPI ipi = impostoNFe.IPI;
							notaFiscalFornecedorItem.CstIpi = EfdBusiness.GetCstIpi(em, ipi?.GetCST() ?? "03");
							notaFiscalFornecedorItem.BaseCalculoIpi = ipi?.GetvBC() ?? 0;
							notaFiscalFornecedorItem.IpiPercentual = ipi?.GetpIPI() ?? 0;
							notaFiscalFornecedorItem.IpiValor = ipi?.GetvIPI() ?? 0;
						}

						// The accounting account comes from the item's final CFOP, which may be
						// the tax rule's entry CFOP rather than the XML's.
						notaFiscalFornecedorItem.ContaContabil = TributacaoBusiness.GetContaContabil(em, empresa, notaFiscalFornecedorItem.Cfop);

						notaFiscalFornecedorItem.Persisted = true;
						em.Save(notaFiscalFornecedorItem);
					}

					// The totals are read only after the loop, once every item has been saved in
					// this transaction. Each one comes from a GetTotal helper given the entity
					// manager and the invoice.
					notaFiscalFornecedor.BaseCalculoIcmsValor = GetTotalBaseIcms(em, notaFiscalFornecedor);
					notaFiscalFornecedor.IcmsValor = GetTotalIcms(em, notaFiscalFornecedor);
					if (!isDesconsiderarIcmsDesoneradoNoCalculo) {
						notaFiscalFornecedor.IcmsDesoneradoValor = GetTotalIcmsDesonerado(em, notaFiscalFornecedor);
					}
					else {
						notaFiscalFornecedor.IcmsDesoneradoValor = 0M;
					}
					notaFiscalFornecedor.PisValor = GetTotalPis(em, notaFiscalFornecedor);
					notaFiscalFornecedor.CofinsValor = GetTotalCofins(em, notaFiscalFornecedor);
					notaFiscalFornecedor.BaseCalculoIcmsStValor = GetTotalBaseIcmsSt(em, notaFiscalFornecedor);
					notaFiscalFornecedor.IcmsStValor = GetTotalIcmsSt(em, notaFiscalFornecedor);
					notaFiscalFornecedor.IpiValor = GetTotalIpi(em, notaFiscalFornecedor);
					notaFiscalFornecedor.FcpValor = GetTotalFcp(em, notaFiscalFornecedor);
					notaFiscalFornecedor.FcpStValor = GetTotalFcpSt(em, notaFiscalFornecedor);
					notaFiscalFornecedor.TotalProdutosValor = GetTotalProdutos(em, notaFiscalFornecedor);
					notaFiscalFornecedor.FreteValor = GetTotalFrete(em, notaFiscalFornecedor);
					notaFiscalFornecedor.SeguroValor = GetTotalSeguro(em, notaFiscalFornecedor);
					notaFiscalFornecedor.DescontoValor = GetTotalDesconto(em, notaFiscalFornecedor);
					notaFiscalFornecedor.OutrasDespesasValor = GetTotalOutrasDespesas(em, notaFiscalFornecedor);
					// Example: products 1000.00, discount 50.00, exempted ICMS 0, freight 20.00,
					// insurance 0, other charges 10.00, ST 30.00, FCP-ST 0 and IPI 40.00 give 1000
					// - 50 - 0 + 20 + 0 + 10 + 30 + 0 + 40 = 1050.00.
					notaFiscalFornecedor.TotalNotaValor = notaFiscalFornecedor.TotalProdutosValor
						- notaFiscalFornecedor.DescontoValor - notaFiscalFornecedor.IcmsDesoneradoValor + notaFiscalFornecedor.FreteValor
						+ notaFiscalFornecedor.SeguroValor + notaFiscalFornecedor.OutrasDespesasValor
						+ notaFiscalFornecedor.IcmsStValor + notaFiscalFornecedor.FcpStValor + notaFiscalFornecedor.IpiValor;

					// Both the bare NF-e XML and the processed XML are stored. The invoice is left
					// incomplete with stock not yet confirmed, so those steps happen after import.
					notaFiscalFornecedor.Xml = downloadNFeResult.NFeXml;
					notaFiscalFornecedor.XmlProcesso = downloadNFeResult.NFeProcXml;
					notaFiscalFornecedor.IsXmlImportado = true;
					notaFiscalFornecedor.IsEstoqueConfirmado = false;
					notaFiscalFornecedor.Estado = NotaFiscalFornecedorEstado.Incompleta;
					notaFiscalFornecedor.Persisted = true;
					em.Save(notaFiscalFornecedor);

					// Payables are generated only when the company preference asks for it, inside
					// the same transaction as the invoice.
					if (PreferenciaEmpresaEFDBusiness.IsGerarFaturamentoAoImportarNFFornecedor(em, empresa)) {
						// A failure while generating payables is reported and then rolls back
						// the whole import.
						try {
							GerarFaturamento(em, notaFiscalFornecedor, downloadNFeResult);
						}
						catch (Exception exeFaturamento) {
							ErroUtils.ShowApplicationError($"Erro ao gerar faturamento na importação da nota fiscal de fornecedor: {exeFaturamento.Message}");
							throw;
						}
					}

					// Commit happens only after the invoice, its items and any billing have all
					// been saved.
					em.CommitTransaction();
				}
				catch {
					// Any failure in the block undoes everything and is rethrown to the caller.
					em.RollbackTransaction();
					throw;
				}
			}

			// Writing the XML to disk comes after commit, and an exception from it is swallowed,
			// so a committed import is never reported as failed because of the file.
			if (notaFiscalFornecedor != null) {
				try {
					GravarDiscoXML(serverPath, notaFiscalFornecedor);
				}
				catch {
				}
			}
		}
	

        /// <summary>
        /// The CST (or the Simples Nacional CSOSN) of an imported NF-e's ICMS group, as the
        /// company's CST table holds it: three digits.
        /// </summary>
        private static EfdCstIcmsVO GetCstIcms(IEntityManager em, ICMSBasico icms)
        {
            // The CST is used when present, otherwise the CSOSN. The code is padded with zeros to
            // three characters, so "20" becomes "020" and "102" stays "102". A null group passes
            // null to the padding.
            return EfdBusiness.GetCstIcms(em, StringUtils.PadLeftZero(icms?.GetCST() ?? icms?.GetCSOSN(), 3));
        }

        /// <summary>
        /// The entry's CST is the one the supplier's ICMS group carries.
        /// </summary>
        public static EfdCstIcmsVO GetCstIcmsEntradaByImpostoICMSNFe(IEntityManager em, ICMSBasico icms)
        {
            // The XML code is passed through unchanged, with no rule or CFOP involved.
            return GetCstIcms(em, icms);
        }

        /// <summary>
        /// A Simples Nacional supplier gives the credit rate and value; the base is the value the
        /// rate was applied on (value over rate). Without a rate there is no base.
        /// </summary>
        public static decimal CalcularBaseICMS(det detalheNFe, decimal pCredSN, decimal vCredICMSSN)
        {
            // Example: a credit rate of 2.5 and a credit value of 5.00 give 5.00 * 100 / 2.5 =
            // 200.00. A rate of 0 or less returns 0, which avoids dividing by zero. The detail
            // argument is not read.
            return pCredSN > 0 ? MathUtils.Round(vCredICMSSN * 100 / pCredSN, 2) : 0m;
        }
    }
}
