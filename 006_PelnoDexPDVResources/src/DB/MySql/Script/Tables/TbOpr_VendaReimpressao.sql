CREATE TABLE IF NOT EXISTS TbOpr_VendaReimpressao (
  cVenda DOUBLE NOT NULL,
  cVendaImpressao DOUBLE NOT NULL,
  DataHora DATETIME NULL,
  OperadorNome VARCHAR(60) NULL,
  SupervisorNome VARCHAR(60) NULL,
  Historico VARCHAR(255) NULL,
  PRIMARY KEY (cVenda, cVendaImpressao)
)
GO
