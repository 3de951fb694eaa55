-- The product sections (the PDV server's ProdutoSecao).
CREATE OR REPLACE VIEW `VwCad_ProdutoSecaoPDV` AS
SELECT s.`cProdutoSecao` AS `cProdutoSecao`, s.`Descricao` AS `Descricao`
FROM `TbCad_ProdutoSecao` s
