CREATE TABLE IF NOT EXISTS TbCad_ProdutoSecao (
  cProdutoSecao DOUBLE NOT NULL,
  Descricao VARCHAR(60) NULL,
  PRIMARY KEY (cProdutoSecao)
)
GO
