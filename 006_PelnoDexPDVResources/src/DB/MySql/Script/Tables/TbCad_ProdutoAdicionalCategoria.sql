CREATE TABLE IF NOT EXISTS TbCad_ProdutoAdicionalCategoria (
  cProdutoAdicionalCategoria DOUBLE NOT NULL,
  Descricao VARCHAR(60) NULL,
  PRIMARY KEY (cProdutoAdicionalCategoria)
)
GO
