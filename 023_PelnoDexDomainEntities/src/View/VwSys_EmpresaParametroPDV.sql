-- Each company as the PDV keeps it (EmpresaParametro of the PDV server): its person, default address and phone, and
-- the company parameters the ERP keeps by key (consumer customer, default price table, interest and fine).
CREATE OR REPLACE VIEW `VwSys_EmpresaParametroPDV` AS
SELECT e.`cEmpresa` AS `cEmpresa`, p.`NomeRazao` AS `Razao`, p.`ApelidoFantasia` AS `Fantasia`, p.`CpfCnpj` AS `Cnpj`,
  p.`RgIe` AS `Ie`, NULL AS `Im`, en.`Descricao` AS `Endereco`, en.`Numero` AS `Numero`, en.`Complemento` AS `Complemento`,
  b.`Nome` AS `Bairro`, en.`cMunicipio` AS `cMunicipio`, m.`Nome` AS `MunicipioNome`, m.`UF` AS `Uf`, en.`CEP` AS `Cep`,
  (SELECT MIN(f.`Fone`) FROM `TbCad_PessoaFone` f WHERE f.`cPessoa` = e.`cPessoa` AND f.`Padrao` = 1) AS `Fone`,
  NULL AS `Crt`, v.`TaxaJurosDiaria` AS `TaxaJuros`, v.`TaxaMulta` AS `TaxaMulta`, NULL AS `FinanceiroNaoEstornarPix`,
  NULL AS `DescontoMaximo`, NULL AS `ManterVenctoOrigDplRefatura`, v.`ClienteConsumidorGeral` AS `VendaClienteConsumidor`,
  NULL AS `VendaExcluirIcmsDaBaseCalculoPisCofins`, NULL AS `VendaAproveitamentoIcmsStPercentual`,
  NULL AS `NfceMensagemPromocional`, NULL AS `NfceMensagemProcon`, NULL AS `NfceMensagemPadrao`, NULL AS `NfceAmbiente`,
  NULL AS `NfcePacoteLiberacao`, NULL AS `NfceToken`, NULL AS `NfceCsc`, NULL AS `NfceCertificadoDigital`,
  NULL AS `GourmetBloquearAtendConsumidor`, NULL AS `GourmetMensagemSaida`, NULL AS `GourmetLancarItensIndividual`,
  NULL AS `GourmetTaxaServicoGarcom`, NULL AS `GourmetCouvertArtistico`, NULL AS `GourmetTaxaEntregaPercentual`,
  NULL AS `GourmetTaxaEntregaValor`, NULL AS `BalancaPrefixoEan`, NULL AS `BalancaTamanhoCodigo`,
  NULL AS `BalancaPosicaoInicialPeso`, NULL AS `BalancaTamanhoPeso`, NULL AS `BalancaImpressaoPorPeso`,
  NULL AS `EpharmaCodigoFarmacia`, NULL AS `EpharmaLogin`, NULL AS `EpharmaSenha`, NULL AS `cEpharmaCliente`,
  NULL AS `cEpharmaPlano`, v.`TabelaPrecoPadrao` AS `cTabelaPrecoPadrao`, NULL AS `VendaClienteZeDelivery`
FROM `TbCad_Empresa` e
INNER JOIN `TbCad_Pessoa` p ON p.`cPessoa` = e.`cPessoa`
LEFT JOIN `TbCad_PessoaEndereco` en ON en.`cEndereco` = (SELECT MIN(x.`cEndereco`) FROM `TbCad_PessoaEndereco` x WHERE x.`cPessoa` = e.`cPessoa` AND x.`Padrao` = 1)
LEFT JOIN `TbCad_Municipio` m ON m.`cMunicipio` = en.`cMunicipio`
LEFT JOIN `TbCad_Bairro` b ON b.`cBairro` = en.`cBairro`
LEFT JOIN (SELECT c.`cEmpresa` AS `cEmpresa`,
    MAX(CASE WHEN s.`Key` = 'ClienteConsumidorGeral' THEN c.`Value` END) AS `ClienteConsumidorGeral`,
    MAX(CASE WHEN s.`Key` = 'TabelaPrecoPadrao' THEN c.`Value` END) AS `TabelaPrecoPadrao`,
    MAX(CASE WHEN s.`Key` = 'TaxaJurosDiaria' THEN c.`Value` END) AS `TaxaJurosDiaria`,
    MAX(CASE WHEN s.`Key` = 'TaxaMulta' THEN c.`Value` END) AS `TaxaMulta`
  FROM `TbCad_EmpresaParametroConfig` c INNER JOIN `TbSys_EmpresaParametro` s ON s.`cEmpresaParametro` = c.`cEmpresaParametro`
  GROUP BY c.`cEmpresa`) v ON v.`cEmpresa` = e.`cEmpresa`
