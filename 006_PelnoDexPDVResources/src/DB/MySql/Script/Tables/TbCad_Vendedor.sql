CREATE TABLE IF NOT EXISTS TbCad_Vendedor (
  cVendedor DOUBLE NOT NULL,
  Descricao VARCHAR(60) NULL,
  Senha VARCHAR(100) NULL,
  CartaoID VARCHAR(40) NULL,
  CartaoRegistroId VARCHAR(40) NULL,
  cEmpresa INT NULL,
  PRIMARY KEY (cVendedor)
)
GO
