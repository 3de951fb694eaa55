CREATE TABLE IF NOT EXISTS TbOpr_VendaItemAbastecimento (
  cVendaItem INT NOT NULL,
  cVenda DOUBLE NOT NULL,
  cAbastecimento DOUBLE NULL,
  PRIMARY KEY (cVendaItem, cVenda)
)
GO
