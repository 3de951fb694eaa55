CREATE TABLE IF NOT EXISTS TbCad_Entregador (
  cEntregador DOUBLE NOT NULL,
  Nome VARCHAR(60) NULL,
  PRIMARY KEY (cEntregador)
)
GO
