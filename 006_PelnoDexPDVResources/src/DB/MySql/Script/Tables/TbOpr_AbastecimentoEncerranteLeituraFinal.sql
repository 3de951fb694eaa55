CREATE TABLE IF NOT EXISTS TbOpr_AbastEncerLeituraFinal (
  cAbastEncerLeituraFinal DOUBLE NOT NULL,
  cAbastecimentoBico DOUBLE NULL,
  cRegistradoraAbertura DOUBLE NULL,
  DataHora DATETIME NULL,
  Encerrante DECIMAL(18,4) NOT NULL DEFAULT 0,
  PRIMARY KEY (cAbastEncerLeituraFinal)
)
GO
