CREATE TABLE IF NOT EXISTS TbOpr_AbastEncerLeituraInicial (
  cAbastEncerLeituraInicial DOUBLE NOT NULL,
  cAbastecimentoBico DOUBLE NULL,
  cRegistradoraAbertura DOUBLE NULL,
  DataHora DATETIME NULL,
  Encerrante DECIMAL(18,4) NOT NULL DEFAULT 0,
  PRIMARY KEY (cAbastEncerLeituraInicial)
)
GO
