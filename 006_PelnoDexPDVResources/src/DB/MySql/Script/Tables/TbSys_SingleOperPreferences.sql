CREATE TABLE IF NOT EXISTS TbSys_SingleOperPreferences (
  EcfLinhasEntreCupons INT NOT NULL DEFAULT 0,
  VendaProdutosDiversos INT NULL,
  VendaRequerSenhaSuperProdDiv TINYINT(1) NOT NULL DEFAULT 0,
  VendaImprimirAposPagamentos TINYINT(1) NOT NULL DEFAULT 0,
  VendaGerarNfceAposPagamentosCartao TINYINT(1) NOT NULL DEFAULT 0,
  VendaGerarNfceAposPagamentosPix TINYINT(1) NOT NULL DEFAULT 0
)
GO
