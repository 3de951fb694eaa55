-- The bank accounts with their Pix settings (the PDV server's ContaBancaria).
CREATE OR REPLACE VIEW `VwCad_FinanceiroContaBancariaPDV` AS
SELECT c.`cEmpresa` AS `cEmpresa`, c.`cContaBancaria` AS `cContaBancaria`, c.`Descricao` AS `Descricao`, c.`cBanco` AS `cBanco`,
  c.`Agencia` AS `Agencia`, c.`ChavePix` AS `ChavePix`, c.`ChavePixQrCode` AS `ChavePixQrCode`, c.`ChavePixPadrao` AS `IsChavePixPadrao`,
  c.`GeraQrCodeEstaticoPix` AS `IsGeraQrCodeEstaticoPix`, c.`PermitirApenasPixApi` AS `IsApenasPixOnline`, c.`ChavePixApi` AS `ChavePixApi`,
  c.`IdeClientPixApi` AS `IdeClientPixApi`, c.`IdeAccountPixApi` AS `IdeAccountPixApi`
FROM `TbCad_FinanceiroContaBancaria` c
