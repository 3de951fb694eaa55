-- The taxable unit of each product, copied from its taxable packaging (ProdutoEmbalagemTributavel):
-- the packaging's unit, EAN, purchase price, quantity and tax rule.
UPDATE TbCad_Produto p
  INNER JOIN TbCad_ProdutoEmbalagem e ON e.cProdutoEmbalagem = p.cProdutoEmbalagemTributavel
SET p.cProdutoUnidadeTributavel = e.cProdutoUnidade,
    p.EANUnidadeTributavel = e.Ean,
    p.PrecoCompraUnidadeTributavel = e.PrecoCompra,
    p.QtdeEmbalagemTributavel = e.QtdeEmbalagem,
    p.IdRegraTributariaUnidadeTributavel = e.cRegraTributaria;
