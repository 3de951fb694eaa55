CREATE TABLE IF NOT EXISTS TbCad_ProdutoGrupo (
  cProdutoGrupo DOUBLE NOT NULL,
  Descricao VARCHAR(60) NULL,
  IsGourmet TINYINT(1) NOT NULL DEFAULT 0,
  ImagemChecksum VARCHAR(50) NULL,
  PRIMARY KEY (cProdutoGrupo)
)
GO
