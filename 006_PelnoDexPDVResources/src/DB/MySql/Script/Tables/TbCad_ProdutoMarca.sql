CREATE TABLE IF NOT EXISTS TbCad_ProdutoMarca (
  cProdutoMarca DOUBLE NOT NULL,
  Descricao VARCHAR(60) NULL,
  PRIMARY KEY (cProdutoMarca)
)
GO
