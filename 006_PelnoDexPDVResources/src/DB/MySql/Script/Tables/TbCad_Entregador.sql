CREATE TABLE IF NOT EXISTS TbCad_Entregador (
  cEntregador DOUBLE NOT NULL,
  Nome VARCHAR(60) NULL,
  cEmpresa INT NULL,
  PRIMARY KEY (cEntregador)
)
GO
