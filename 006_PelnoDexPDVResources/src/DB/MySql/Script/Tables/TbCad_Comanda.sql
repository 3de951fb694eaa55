CREATE TABLE IF NOT EXISTS TbCad_Comanda (
  cComanda DOUBLE NOT NULL,
  Descricao VARCHAR(40) NULL,
  Numero INT NULL,
  IsBloqueada TINYINT(1) NULL,
  IsEntrega TINYINT(1) NULL,
  cEmpresa INT NULL,
  PRIMARY KEY (cComanda)
)
GO
