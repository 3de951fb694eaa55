-- The PDV's products (PdvProdutoVW, the PDV server's Produto), under the names of both: each product (Produtos) with its
-- code, EAN, description, unit, prices, NCM, origin, CST, invoice unit, benefit and ANP codes, and its stock
-- (ProdutosEstoque: the initial balance and what came in less what went out, as SafeProdutoEstoqueVO reads it);
-- figures the mappings keep nowhere (the CFOP and the tax rates among them) go as none.
CREATE OR REPLACE VIEW `VwProdutosPDV` AS
SELECT p.`Codigo` AS `cProduto`, p.`EAN` AS `Ean`, p.`Descricao` AS `Descricao`, p.`Descricao` AS `DescricaoVenda`,
  p.`Unidade` AS `Unidade`, NULL AS `cProdutoGrupo`, NULL AS `cProdutoMarca`, NULL AS `cProdutoSecao`,
  1 AS `QtdeEmbalagem`,
  s.`SaldoInicial` + s.`Entradas` + s.`EntradasNF` + s.`Compras` + s.`Estornos` - s.`Saidas` - s.`SaidasNF` - s.`Vendas` - s.`Condicional` - s.`Os` AS `EstoqueAtual`,
  p.`PrecoCompra` AS `PrecoCompra`, p.`PrecoCusto` AS `PrecoCusto`, p.`PrecoVenda` AS `PrecoNaoPromocional`,
  p.`PrecoVenda` AS `PrecoVenda`, NULL AS `PrecoAtacado`, NULL AS `QuantidadeAtacado`, NULL AS `MarkupPrecoCompra`,
  NULL AS `MarkupPrecoCusto`, p.`NCM` AS `Ncm`, NULL AS `AliquotaFederal`, NULL AS `AliquotaEstadual`,
  NULL AS `AliquotaMunicipal`, NULL AS `Cest`, p.`Origem` AS `Origem`, NULL AS `Cfop`, NULL AS `CfopOutrasUfs`,
  p.`CodAliquota` AS `IcmsCst`, NULL AS `IcmsCstOutrasUfs`, NULL AS `IcmsAliquota`, NULL AS `IcmsAliquotaOutrasUfs`,
  NULL AS `IcmsAliquotaOutrasUfsPj`, NULL AS `IcmsReducaoBaseCalculo`, NULL AS `PisCst`, NULL AS `PisAliquota`,
  NULL AS `CofinsCst`, NULL AS `CofinsAliquota`, NULL AS `CstIbsCbs`, NULL AS `ClassTribIbsCbs`,
  NULL AS `AliquotaIbsUf`, NULL AS `AliquotaIbsMun`, NULL AS `ReducaoIbs`, NULL AS `ReducaoBaseCalculoIbs`,
  NULL AS `AliquotaCbs`, NULL AS `ReducaoCbs`, NULL AS `ReducaoBaseCalculoCbs`, NULL AS `CfopContribuinte`,
  NULL AS `CfopOutrasUfsContribuinte`, NULL AS `IcmsCstContribuinte`, NULL AS `IcmsCstOutrasUfsContribuinte`,
  NULL AS `IcmsAliquotaContribuinte`, NULL AS `IcmsAliquotaOutrasUfsContribuinte`,
  NULL AS `IcmsAliquotaOutrasUfsPjContribuinte`, NULL AS `IcmsReducaoBaseCalculoContribuinte`,
  NULL AS `PisCstContribuinte`, NULL AS `PisAliquotaContribuinte`, NULL AS `CofinsCstContribuinte`,
  NULL AS `CofinsAliquotaContribuinte`, NULL AS `CstIbsCbsContribuinte`, NULL AS `ClassTribIbsCbsContribuinte`,
  NULL AS `AliquotaIbsUfContribuinte`, NULL AS `AliquotaIbsMunContribuinte`, NULL AS `ReducaoIbsContribuinte`,
  NULL AS `ReducaoBaseCalculoIbsContribuinte`, NULL AS `AliquotaCbsContribuinte`, NULL AS `ReducaoCbsContribuinte`,
  NULL AS `ReducaoBaseCalculoCbsContribuinte`, p.`cBenef` AS `CodigoBeneficioFiscal`, NULL AS `DescontoMaximoPercentual`,
  NULL AS `EstoqueFracioado`, NULL AS `Combustivel`, p.`cProdANP` AS `cProdutoANP`, NULL AS `DescProdutoANP`,
  NULL AS `IsKit`, NULL AS `IsGourmet`, NULL AS `ImprimirCupomEntrega`, NULL AS `ImagemChecksum`,
  p.`EANNF` AS `EanTributavel`, p.`UnidadeNF` AS `UnidadeTributavel`, p.`FatorUnNF` AS `QuantidadeTributavel`, NULL AS `CodigoBalanca`,
  NULL AS `cProdutoNotaFiscal`, NULL AS `DataHoraUltimaAlteracao`, NULL AS `IsPromocaoAtiva`, NULL AS `cPromocao`,
  NULL AS `cProdutoAdicionalCategoria`, NULL AS `Cor`, NULL AS `Localizacao`, NULL AS `IsEpharma`,
  NULL AS `IsPermiteDescontoNaVenda`, NULL AS `QtdeMaximaVenda`, NULL AS `DescontoFixoPercentual`,
  NULL AS `IsPermiteVendaPrazo`, NULL AS `cTabelaPrecoPadrao`, NULL AS `IsComandaIndividual`,
  NULL AS `IsControlarEstoque`, NULL AS `MensagemNF`, NULL AS `IsServico`, NULL AS `CodigoZeDelivery`,
  NULL AS `IsFavorito`, NULL AS `FavoritoOrdem`
FROM `Produtos` p
LEFT JOIN `ProdutosEstoque` s ON s.`Produto` = p.`Codigo`
