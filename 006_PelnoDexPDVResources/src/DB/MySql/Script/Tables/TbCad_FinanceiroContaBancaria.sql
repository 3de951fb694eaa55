CREATE TABLE IF NOT EXISTS TbCad_FinanceiroContaBancaria (
  cContaBancaria DOUBLE NOT NULL,
  Descricao VARCHAR(60) NULL,
  cBanco DOUBLE NULL,
  Agencia VARCHAR(20) NULL,
  ChavePix VARCHAR(100) NULL,
  ChavePixQrCode VARCHAR(600) NULL,
  IsChavePixPadrao TINYINT(1) NOT NULL DEFAULT 0,
  IsGeraQrCodeEstaticoPix TINYINT(1) NOT NULL DEFAULT 0,
  IsApenasPixOnline TINYINT(1) NOT NULL DEFAULT 0,
  ChavePixApi VARCHAR(100) NULL,
  IdeClientPixApi VARCHAR(100) NULL,
  IdeAccountPixApi VARCHAR(100) NULL,
  cEmpresa INT NULL,
  PRIMARY KEY (cContaBancaria)
)
GO
