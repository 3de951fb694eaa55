-- The product brands (the PDV server's ProdutoMarca).
CREATE OR REPLACE VIEW `VwCad_ProdutoMarcaPDV` AS
SELECT m.`cProdutoMarca` AS `cProdutoMarca`, m.`Descricao` AS `Descricao`
FROM `TbCad_ProdutoMarca` m
