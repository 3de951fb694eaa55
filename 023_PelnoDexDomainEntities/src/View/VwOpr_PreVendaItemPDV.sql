-- The items of the pre-sales' attendances (PreVendaItemPdvVW), with the packaged product and the attendance's type.
CREATE OR REPLACE VIEW `VwOpr_PreVendaItemPDV` AS
SELECT i.`cAtendimento` AS `cAtendimento`, i.`cAtendimentoItem` AS `cAtendimentoItem`, i.`cEmpresa` AS `cEmpresa`,
  e.`cProduto` AS `cProduto`, i.`Ean` AS `EAN`, i.`Descricao` AS `Descricao`, i.`PrecoVenda` AS `PrecoVenda`,
  i.`ValorUnitarioBruto` AS `PrecoUnitarioBruto`, i.`ValorUnitarioLiquido` AS `PrecoUnitarioLiquido`,
  i.`DescontoValor` AS `DescontoValor`, i.`DescontoPercentual` AS `DescontoPercentual`, i.`AcrescimoValor` AS `AcrescimoValor`,
  i.`AcrescimoPercentual` AS `AcrescimoPercentual`, i.`FreteValor` AS `FreteValor`, i.`Quantidade` AS `Quantidade`,
  i.`ValorTotalBruto` AS `PrecoTotalBruto`, i.`ValorTotalLiquido` AS `PrecoTotalLiquido`, i.`cVendedor` AS `cVendedor`,
  a.`Tipo` AS `Tipo`
FROM `TbOpr_AtendimentoItem` i
INNER JOIN `TbOpr_PreVenda` p ON p.`cAtendimento` = i.`cAtendimento`
INNER JOIN `TbOpr_Atendimento` a ON a.`cAtendimento` = i.`cAtendimento`
LEFT JOIN `TbCad_ProdutoEmbalagem` e ON e.`cProdutoEmbalagem` = i.`cProdutoEmbalagem`
