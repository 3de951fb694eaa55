-- The customers as the PDV keeps them (ClientePdvVW): the person's name and documents and the customer's own settings;
-- the credit figures the ERP keeps elsewhere go as none (0), as the PDV's columns take no null.
CREATE OR REPLACE VIEW `VwCad_ClientePDV` AS
SELECT c.`cCliente` AS `cCliente`, p.`NomeRazao` AS `NomeRazao`, p.`ApelidoFantasia` AS `ApelidoFantasia`, p.`CpfCnpj` AS `CpfCnpj`,
  p.`RgIe` AS `RgIe`, p.`IeProdutor` AS `IeProdutor`, NULL AS `cEndereco`, NULL AS `Endereco`, NULL AS `Cep`, NULL AS `Numero`,
  NULL AS `Bairro`, NULL AS `Complemento`, NULL AS `EnderecoTipoDescricao`, NULL AS `IsEnderecoPadrao`, NULL AS `cMunicipio`,
  NULL AS `Municipio`, NULL AS `UF`, NULL AS `Fone`, NULL AS `Email`, 0 AS `Limite`, 0 AS `ValorTitulosEmAberto`,
  NULL AS `PrimeiroVencimento`, NULL AS `UltimoVencimento`, 0 AS `CarenciaAtraso`, c.`DiaVencimento` AS `DiaVencimento`,
  NULL AS `cFormaPagamento`, 0 AS `Estado`, 0 AS `Credito`, NULL AS `ImagemChecksum`, NULL AS `DataHoraUltimaAlteracao`,
  c.`cComanda` AS `cComanda`, IFNULL(c.`DescontoVendaPercentual`, 0) AS `DescontoVendaPercentual`,
  IFNULL(c.`IsDescontoAutomaticoVenda`, 0) AS `IsDescontoVendaAutomatico`, c.`Senha` AS `Senha`,
  IFNULL(c.`IsNaoEmitirNFePDV`, 0) AS `NaoEmitirNFe`, IFNULL(c.`IsNaoEmitirNFCePDV`, 0) AS `NaoEmitirNFCe`, 0 AS `IsSomenteCheque`,
  0 AS `IsSomentePrazo`, 0 AS `IsSomenteNF`, NULL AS `ObservacaoNF`
FROM `TbCad_Cliente` c
LEFT JOIN `TbCad_Pessoa` p ON p.`cPessoa` = c.`cPessoa`
