CREATE TABLE IF NOT EXISTS TbOpr_VendaItemIngresso (
  cVendaItem INT NOT NULL,
  cVenda DOUBLE NOT NULL,
  cVendaItemIngresso INT NOT NULL,
  CodigoBarras VARCHAR(60) NULL,
  DataHora DATETIME NULL,
  PRIMARY KEY (cVendaItem, cVenda, cVendaItemIngresso)
)
GO
