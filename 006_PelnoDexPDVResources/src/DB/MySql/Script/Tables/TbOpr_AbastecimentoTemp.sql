CREATE TABLE IF NOT EXISTS TbOpr_AbastecimentoTemp (
  cAbastecimento DOUBLE NOT NULL,
  cAbastecimentoOrigem DOUBLE NOT NULL DEFAULT 0,
  cVendedor DOUBLE NULL,
  cAbastecimentoBico DOUBLE NULL,
  DataHora DATETIME NULL,
  PrecoTotal DECIMAL(18,4) NOT NULL DEFAULT 0,
  VolumeTotal DECIMAL(18,4) NOT NULL DEFAULT 0,
  Encerrante DECIMAL(18,4) NOT NULL DEFAULT 0,
  PrecoUnitario DECIMAL(18,4) NOT NULL DEFAULT 0,
  cVenda DOUBLE NULL,
  cVendaItem INT NULL,
  Estado INT NOT NULL DEFAULT 0,
  IsLancamentoManual TINYINT(1) NOT NULL DEFAULT 0,
  IsLancamentoLocal TINYINT(1) NOT NULL DEFAULT 0,
  IsBloqueado TINYINT(1) NOT NULL DEFAULT 0,
  PRIMARY KEY (cAbastecimento)
)
GO
