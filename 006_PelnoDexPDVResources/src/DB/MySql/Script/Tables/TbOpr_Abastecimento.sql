CREATE TABLE IF NOT EXISTS TbOpr_Abastecimento (
  cAbastecimento DOUBLE NOT NULL,
  cAbastecimentoOrigem DOUBLE NOT NULL DEFAULT 0,
  cOperacao DOUBLE NULL,
  cRegistradoraAbertura DOUBLE NULL,
  cVendedor DOUBLE NULL,
  cAbastecimentoBico DOUBLE NULL,
  DataHora DATETIME NULL,
  PrecoTotal DECIMAL(18,4) NOT NULL DEFAULT 0,
  VolumeTotal DECIMAL(18,4) NOT NULL DEFAULT 0,
  Encerrante DECIMAL(18,4) NOT NULL DEFAULT 0,
  PrecoUnitario DECIMAL(18,4) NOT NULL DEFAULT 0,
  Tipo INT NOT NULL DEFAULT 0,
  Estado INT NOT NULL DEFAULT 0,
  IsLancamentoManual TINYINT(1) NOT NULL DEFAULT 0,
  IsLancamentoLocal TINYINT(1) NOT NULL DEFAULT 0,
  NumCOO INT NOT NULL DEFAULT 0,
  PRIMARY KEY (cAbastecimento)
)
GO
