CREATE TABLE IF NOT EXISTS TbCad_ClienteImagem (
  cClienteImagem DOUBLE NOT NULL,
  cCliente DOUBLE NOT NULL DEFAULT 0,
  Imagem LONGBLOB NULL,
  PRIMARY KEY (cClienteImagem)
)
GO
