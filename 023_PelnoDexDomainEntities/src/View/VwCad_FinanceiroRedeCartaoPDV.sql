-- The card networks (TbCad_FinanceiroOperadoraCartao, the PDV server's RedeCartao), with the CNPJ of the network's person.
CREATE OR REPLACE VIEW `VwCad_FinanceiroRedeCartaoPDV` AS
SELECT o.`cOperadoraCartao` AS `cRedeCartao`, o.`Descricao` AS `Descricao`, o.`Rede` AS `Rede`, p.`CpfCnpj` AS `Cnpj`
FROM `TbCad_FinanceiroOperadoraCartao` o
LEFT JOIN `TbCad_Pessoa` p ON p.`cPessoa` = o.`cPessoa`
