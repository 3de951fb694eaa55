-- The add-on categories (the PDV server's ProdutoAdicionalCategoria).
CREATE OR REPLACE VIEW `VwCad_ProdutoAdicionalCategoriaPDV` AS
SELECT c.`cProdutoAdicionalCategoria` AS `cProdutoAdicionalCategoria`, c.`Descricao` AS `Descricao`
FROM `TbCad_ProdutoAdicionalCategoria` c
