-- A register's movements: its cash (Tipo 1) and its documents.
CREATE OR REPLACE VIEW `VwOpr_FinanceiroRegistradoraMovimentacao` AS
SELECT `cRegistradoraMovimentacaoEspecie` AS `cRegistradoraMovimentacao`, `cEmpresa`, `cOperacao`, `Data`, `Hora`, `Credito`, `Debito`, `Saldo`, 1 AS `Tipo`,
  `cRegistradoraAbertura`, `cCentroCusto`, `cPessoa`
FROM `TbOpr_FinanceiroRegistradoraMovimentacaoEspecie`
UNION ALL
SELECT `cRegistradoraMovimentacaoDocumento`, `cEmpresa`, `cOperacao`, `Data`, `Hora`, `Credito`, `Debito`, `Saldo`, `Tipo`,
  `cRegistradoraAbertura`, `cCentroCusto`, `cPessoa`
FROM `TbOpr_FinanceiroRegistradoraMovimentacaoDocumento`
