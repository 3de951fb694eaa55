SELECT
    E.cProdutoEmbalagem AS Id,
    E.EstoqueAtual
FROM TbCad_ProdutoEstoque E
WHERE E.cEmpresa = @cEmpresa AND E.cProdutoEmbalagem IN @cProduto
