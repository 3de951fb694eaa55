CREATE TABLE IF NOT EXISTS TbCad_AbastecimentoBico (
  cAbastecimentoBico DOUBLE NOT NULL,
  Descricao VARCHAR(40) NULL,
  Bico VARCHAR(10) NULL,
  BicoAlternativo VARCHAR(10) NULL,
  cProduto DOUBLE NULL,
  cEmpresa INT NULL,
  PRIMARY KEY (cAbastecimentoBico)
)
GO
