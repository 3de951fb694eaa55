CREATE TABLE IF NOT EXISTS TbSys_RecDadosAgendamento (
  cAgendamento DOUBLE NOT NULL,
  DataHoraId VARCHAR(255) NULL,
  DataHoraAgendamento DATETIME NULL,
  DataHoraRecebimento DATETIME NULL,
  Mensagem VARCHAR(255) NULL,
  UsuarioAgendamento VARCHAR(60) NULL,
  UsuarioRecebimento VARCHAR(60) NULL,
  IsReceberConfiguracoes TINYINT(1) NOT NULL DEFAULT 0,
  IsReceberProdutos TINYINT(1) NOT NULL DEFAULT 0,
  IsReceberClientes TINYINT(1) NOT NULL DEFAULT 0,
  Estado INT NOT NULL DEFAULT 0,
  PRIMARY KEY (cAgendamento)
)
GO
