CREATE TABLE IF NOT EXISTS TbOpr_VendaControleEntrega (
  cVenda DOUBLE NOT NULL,
  QuantidadeCaixas INT NULL,
  NumerosCaixas VARCHAR(200) NULL,
  Obs VARCHAR(600) NULL,
  PRIMARY KEY (cVenda)
)
GO
