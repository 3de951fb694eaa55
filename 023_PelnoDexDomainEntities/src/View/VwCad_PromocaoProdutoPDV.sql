-- The packagings (the PDV's products) of each promotion with their original and promotional prices (the PDV server's PromocaoProduto).
CREATE OR REPLACE VIEW `VwCad_PromocaoProdutoPDV` AS
SELECT p.`cEmpresa` AS `cEmpresa`, i.`cPromocao` AS `cPromocao`, i.`cProdutoEmbalagem` AS `cProduto`,
  i.`ValorOriginal` AS `PrecoVenda`, i.`ValorPromocao` AS `PrecoPromocao`
FROM `TbCad_PromocaoItem` i
INNER JOIN `TbCad_Promocao` p ON p.`cPromocao` = i.`cPromocao`
