CREATE TABLE IF NOT EXISTS TbCad_ProdutoGrupoImagem (
  cProdutoGrupo DOUBLE NOT NULL,
  Imagem LONGBLOB NULL,
  PRIMARY KEY (cProdutoGrupo)
)
GO
