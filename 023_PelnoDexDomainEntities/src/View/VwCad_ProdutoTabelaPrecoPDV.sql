-- The price of each packaging (the PDV's product) in each price table of each company (the PDV server's ProdutoTabelaPreco).
CREATE OR REPLACE VIEW `VwCad_ProdutoTabelaPrecoPDV` AS
SELECT te.`cEmpresa` AS `cEmpresa`, f.`cTabelaPreco` AS `cTabelaPreco`, f.`cProdutoEmbalagem` AS `cProduto`,
  f.`PrecoVenda` AS `PrecoVenda`, f.`PrecoAtacado` AS `PrecoAtacado`, f.`QtdeMinimaPrecoAtacado` AS `QuantidadeAtacado`
FROM `TbCad_FormacaoPreco` f
INNER JOIN `TbCad_TabelaPrecoEmpresa` te ON te.`cTabelaPreco` = f.`cTabelaPreco`
