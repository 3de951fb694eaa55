-- The PDV's products (ProdutoPdvVW): each packaging priced in a price table of a company, with its product, unit,
-- NCM, stock and tax rule; the tax rule for non-taxpayers (else the rule itself) gives the consumer's taxes and the
-- rule itself the taxpayer's.
CREATE OR REPLACE VIEW `VwCad_ProdutoPDV` AS
SELECT te.`cEmpresa` AS `cEmpresa`, f.`cTabelaPreco` AS `cTabelaPreco`, e.`cProdutoEmbalagem` AS `cProduto`, e.`Ean` AS `Ean`,
  p.`Descricao` AS `Descricao`, p.`DescricaoVenda` AS `DescricaoVenda`, u.`Sigla` AS `Unidade`, p.`cProdutoGrupo` AS `cProdutoGrupo`,
  p.`cProdutoMarca` AS `cProdutoMarca`, p.`cProdutoSecao` AS `cProdutoSecao`, e.`QtdeEmbalagem` AS `QtdeEmbalagem`,
  s.`EstoqueAtual` AS `EstoqueAtual`, f.`PrecoVenda` AS `PrecoNaoPromocional`, f.`PrecoCompra` AS `PrecoCompra`,
  f.`PrecoCusto` AS `PrecoCusto`, f.`PrecoVenda` AS `PrecoVenda`, f.`PrecoAtacado` AS `PrecoAtacado`,
  f.`QtdeMinimaPrecoAtacado` AS `QuantidadeAtacado`, f.`MarkUpPrecoCompraPercentual` AS `MarkupPrecoCompra`,
  f.`MarkUpPercentual` AS `MarkupPrecoCusto`, p.`cNCM` AS `NCM`, n.`AliquotaNacional` AS `AliquotaFederal`,
  n.`AliquotaEstadual` AS `AliquotaEstadual`, n.`AliquotaMunicipal` AS `AliquotaMunicipal`, p.`cCest` AS `CEST`,
  p.`Origem` AS `Origem`,
  c.`cCfopSaida` AS `Cfop`, c.`cCfopSaidaFora` AS `CfopOutrasUfs`, c.`cCstIcmsSaida` AS `IcmsCst`, c.`cCstIcmsSaidaFora` AS `IcmsCstOutrasUfs`,
  c.`AliquotaIcmsSaida` AS `IcmsAliquota`, c.`AliquotaIcmsSaidaFora` AS `IcmsAliquotaOutrasUfs`,
  c.`AliquotaIcmsSaidaFora` AS `IcmsAliquotaOutrasUfsPj`, c.`AliquotaReducaoIcmsSaida` AS `IcmsReducaoBaseCalculo`,
  c.`cCstPisSaida` AS `PisCst`, c.`AliquotaPisSaida` AS `PisAliquota`, c.`cCstCofinsSaida` AS `CofinsCst`,
  c.`AliquotaCofinsSaida` AS `CofinsAliquota`, NULL AS `CstIbsCbs`, c.`cClassificacaoTributariaIbs` AS `ClassTribIbsCbs`,
  c.`AliquotaIbsUf` AS `AliquotaIbsUf`, c.`AliquotaIbsMun` AS `AliquotaIbsMun`, c.`ReducaoIbs` AS `ReducaoIbs`,
  c.`ReducaoBaseCalculoIbs` AS `ReducaoBaseCalculoIbs`, c.`AliquotaCbs` AS `AliquotaCbs`, c.`ReducaoCbs` AS `ReducaoCbs`,
  c.`ReducaoBaseCalculoCbs` AS `ReducaoBaseCalculoCbs`,
  r.`cCfopSaida` AS `CfopContribuinte`, r.`cCfopSaidaFora` AS `CfopOutrasUfsContribuinte`, r.`cCstIcmsSaida` AS `IcmsCstContribuinte`,
  r.`cCstIcmsSaidaFora` AS `IcmsCstOutrasUfsContribuinte`, r.`AliquotaIcmsSaida` AS `IcmsAliquotaContribuinte`,
  r.`AliquotaIcmsSaidaFora` AS `IcmsAliquotaOutrasUfsContribuinte`, r.`AliquotaIcmsSaidaFora` AS `IcmsAliquotaOutrasUfsPjContribuinte`,
  r.`AliquotaReducaoIcmsSaida` AS `IcmsReducaoBaseCalculoContribuinte`, r.`cCstPisSaida` AS `PisCstContribuinte`,
  r.`AliquotaPisSaida` AS `PisAliquotaContribuinte`, r.`cCstCofinsSaida` AS `CofinsCstContribuinte`,
  r.`AliquotaCofinsSaida` AS `CofinsAliquotaContribuinte`, NULL AS `CstIbsCbsContribuinte`,
  r.`cClassificacaoTributariaIbs` AS `ClassTribIbsCbsContribuinte`, r.`AliquotaIbsUf` AS `AliquotaIbsUfContribuinte`,
  r.`AliquotaIbsMun` AS `AliquotaIbsMunContribuinte`, r.`ReducaoIbs` AS `ReducaoIbsContribuinte`,
  r.`ReducaoBaseCalculoIbs` AS `ReducaoBaseCalculoIbsContribuinte`, r.`AliquotaCbs` AS `AliquotaCbsContribuinte`,
  r.`ReducaoCbs` AS `ReducaoCbsContribuinte`, r.`ReducaoBaseCalculoCbs` AS `ReducaoBaseCalculoCbsContribuinte`,
  NULL AS `CodigoBeneficioFiscal`, p.`DescontoMaximoNaVendaPercentual` AS `DescontoMaximoPercentual`,
  e.`IsEstoqueFracionado` AS `EstoqueFracioado`, p.`IsCombustivel` AS `Combustivel`, p.`cProdutoAnp` AS `cProdutoANP`,
  NULL AS `DescProdutoANP`, p.`IsKit` AS `IsKit`, g.`IsGourmet` AS `IsGourmet`, NULL AS `ImprimirCupomEntrega`,
  NULL AS `ImagemChecksum`, p.`cProdutoEmbalagemTributavel` AS `cProdutoTributavel`, NULL AS `DescricaoTributavel`,
  p.`EANUnidadeTributavel` AS `EanTributavel`, NULL AS `UnidadeTributavel`, p.`QtdeEmbalagemTributavel` AS `QuantidadeTributavel`,
  NULL AS `CodigoBalanca`, NULL AS `cProdutoNotaFiscal`, p.`DataAlteracao` AS `DataHoraUltimaAlteracao`,
  NULL AS `IsPromocaoAtiva`, NULL AS `cPromocao`, e.`cProdutoAdicionalCategoria` AS `cProdutoAdicionalCategoria`,
  p.`Cor` AS `Cor`, NULL AS `Localizacao`, NULL AS `IsEpharma`, p.`PermiteDescontoNaVenda` AS `IsPermiteDescontoNaVenda`,
  NULL AS `QtdeMaximaVenda`, NULL AS `DescontoFixoPercentual`, NULL AS `IsPermiteVendaPrazo`,
  f.`cTabelaPreco` AS `cTabelaPrecoPadrao`, e.`IsFichaIndividual` AS `IsComandaIndividual`, NULL AS `IsControlarEstoque`,
  p.`InformacoesAdicionais` AS `MensagemNF`, NULL AS `IsServico`, e.`ZeDeliveryProdutoId` AS `CodigoZeDelivery`,
  NULL AS `IsFavorito`, NULL AS `FavoritoOrdem`
FROM `TbCad_ProdutoEmbalagem` e
INNER JOIN `TbCad_Produto` p ON p.`cProduto` = e.`cProduto`
INNER JOIN `TbCad_FormacaoPreco` f ON f.`cProdutoEmbalagem` = e.`cProdutoEmbalagem`
INNER JOIN `TbCad_TabelaPrecoEmpresa` te ON te.`cTabelaPreco` = f.`cTabelaPreco`
LEFT JOIN `TbCad_ProdutoUnidade` u ON u.`cProdutoUnidade` = e.`cProdutoUnidade`
LEFT JOIN `TbCad_ProdutoGrupo` g ON g.`cProdutoGrupo` = p.`cProdutoGrupo`
LEFT JOIN `TbCad_EFD_NCM` n ON n.`cNCM` = p.`cNCM`
LEFT JOIN `TbCad_ProdutoEstoque` s ON s.`cProdutoEmbalagem` = e.`cProdutoEmbalagem` AND s.`cEmpresa` = te.`cEmpresa`
LEFT JOIN `TbCad_RegraTributaria` r ON r.`cRegraTributaria` = e.`cRegraTributaria`
LEFT JOIN `TbCad_RegraTributaria` c ON c.`cRegraTributaria` = COALESCE(r.`cRegraTributariaNaoContribuinte`, r.`cRegraTributaria`)
