-- The card brands (the PDV server's BandeiraCartao), the brand being its TEF key.
CREATE OR REPLACE VIEW `VwCad_FinanceiroBandeiraCartaoPDV` AS
SELECT b.`cBandeiraCartao` AS `cBandeiraCartao`, b.`Descricao` AS `Descricao`, b.`ChaveTEF` AS `Bandeira`, NULL AS `IsDebito`,
  NULL AS `IsCredito`, NULL AS `cRedeCartao`
FROM `TbCad_FinanceiroBandeiraCartao` b
