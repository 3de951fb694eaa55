CREATE TABLE IF NOT EXISTS TbCad_ProdutoReferencia (
  cProduto DOUBLE NOT NULL,
  Referencia VARCHAR(60) NOT NULL,
  PRIMARY KEY (cProduto, Referencia)
)
GO
