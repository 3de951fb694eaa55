CREATE TABLE IF NOT EXISTS TbCad_Operador (
  cOperador DOUBLE NOT NULL,
  Nome VARCHAR(60) NULL,
  Senha VARCHAR(100) NULL,
  cVendedor DOUBLE NULL,
  cRegistradora DOUBLE NULL,
  cTesouraria DOUBLE NULL,
  cEmpresa INT NULL,
  PRIMARY KEY (cOperador)
)
GO
