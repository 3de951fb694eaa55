-- The items of the table and delivery tickets (AtendimentoItemMesaPdvVW): the packaging is the PDV's product, a kit's part names its kit's.
CREATE OR REPLACE VIEW `VwOpr_AtendimentoItemMesaPDV` AS
SELECT i.`cAtendimento` AS `cAtendimento`, 3 AS `Tipo`, i.`cAtendimentoItem` AS `cAtendimentoItem`, i.`cEmpresa` AS `cEmpresa`,
  i.`cProdutoEmbalagem` AS `cProduto`, i.`Ean` AS `EAN`, i.`Descricao` AS `Descricao`, i.`PrecoVenda` AS `PrecoVenda`,
  i.`ValorUnitarioBruto` AS `PrecoUnitarioBruto`, i.`ValorUnitarioLiquido` AS `PrecoUnitarioLiquido`, i.`DescontoValor` AS `DescontoValor`,
  i.`DescontoPercentual` AS `DescontoPercentual`, i.`AcrescimoValor` AS `AcrescimoValor`, i.`AcrescimoPercentual` AS `AcrescimoPercentual`,
  i.`Quantidade` AS `Quantidade`, i.`ValorTotalBruto` AS `PrecoTotalBruto`, i.`ValorTotalLiquido` AS `PrecoTotalLiquido`,
  IF(i.`Estado` = 1, 1, 0) AS `IsCancelado`, IFNULL(p.`IsKit`, 0) AS `IsKit`, k.`cProdutoEmbalagem` AS `cProdutoPrincipal`,
  i.`DataInclusao` AS `DataHora`, i.`cVendedor` AS `cVendedor`, i.`cPontoVenda` AS `cPontoVenda`,
  i.`cAtendimentoMesaPedido` AS `cAtendimentoMesaPedido`, i.`Observacao` AS `Observacao`, IFNULL(i.`HasAdicional`, 0) AS `HasAdicional`
FROM `TbOpr_AtendimentoItem` i
LEFT JOIN `TbCad_ProdutoEmbalagem` e ON e.`cProdutoEmbalagem` = i.`cProdutoEmbalagem`
LEFT JOIN `TbCad_Produto` p ON p.`cProduto` = e.`cProduto`
LEFT JOIN `TbOpr_AtendimentoKit` k ON k.`cAtendimentoKit` = i.`cAtendimentoKit`
