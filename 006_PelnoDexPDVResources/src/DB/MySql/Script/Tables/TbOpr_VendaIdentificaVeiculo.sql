CREATE TABLE IF NOT EXISTS TbOpr_VendaIdentificaVeiculo (
  cVenda DOUBLE NOT NULL,
  Placa VARCHAR(10) NULL,
  Veiculo VARCHAR(60) NULL,
  Condutor VARCHAR(60) NULL,
  Km INT NULL,
  PRIMARY KEY (cVenda)
)
GO
