-- The packagings' expiry dates from today on, in each company.
CREATE OR REPLACE VIEW `VwWidget_EmbalagemProximosVencimentos` AS
SELECT v.`cProdutoEmbalagem` AS `cProdutoEmbalagem`, e.`Descricao` AS `Descricao`, v.`DataVencimento` AS `DataVencimento`, v.`cEmpresa` AS `cEmpresa`
FROM `TbCad_ProdutoEmbalagemVencimento` v
INNER JOIN `TbCad_ProdutoEmbalagem` e ON e.`cProdutoEmbalagem` = v.`cProdutoEmbalagem`
WHERE v.`DataVencimento` >= CURDATE()
