CREATE TABLE IF NOT EXISTS TbCad_Biometria (
  cBiometria DOUBLE NOT NULL,
  Descricao VARCHAR(120) NULL,
  Finger VARCHAR(255) NULL,
  PessoaTipo INT NULL,
  cPessoa DOUBLE NOT NULL DEFAULT 0,
  PRIMARY KEY (cBiometria)
)
GO
