-- Each register with its last opening: its cash (the opening balance plus the cash movements) and document balances.
CREATE OR REPLACE VIEW `VwWidget_ResumoRegistradora` AS
SELECT r.`cRegistradora` AS `cRegistradora`, a.`cRegistradoraAbertura` AS `cRegistradoraAbertura`, r.`Descricao` AS `Descricao`,
    a.`DataAbertura` AS `DataAbertura`, a.`DataEncerramento` AS `DataEncerramento`, COALESCE(a.`IsEncerrada`, 0) AS `IsEncerrada`, r.`IsPDV` AS `IsPDV`,
    COALESCE(d.`Saldo`, 0) AS `SaldoDocumento`, a.`SaldoInicial` + COALESCE(e.`Saldo`, 0) AS `SaldoEspecie`,
    COALESCE(d.`Saldo`, 0) + a.`SaldoInicial` + COALESCE(e.`Saldo`, 0) AS `SaldoTotal`, r.`cEmpresa` AS `cEmpresa`
FROM `TbCad_FinanceiroRegistradora` r
INNER JOIN `TbOpr_FinanceiroRegistradoraAbertura` a ON a.`cRegistradoraAbertura` =
    (SELECT MAX(u.`cRegistradoraAbertura`) FROM `TbOpr_FinanceiroRegistradoraAbertura` u WHERE u.`cRegistradora` = r.`cRegistradora`)
LEFT JOIN (SELECT `cRegistradoraAbertura`, SUM(`Credito` - `Debito`) AS `Saldo` FROM `TbOpr_FinanceiroRegistradoraMovimentacaoEspecie` GROUP BY `cRegistradoraAbertura`) e
    ON e.`cRegistradoraAbertura` = a.`cRegistradoraAbertura`
LEFT JOIN (SELECT `cRegistradoraAbertura`, SUM(`Credito` - `Debito`) AS `Saldo` FROM `TbOpr_FinanceiroRegistradoraMovimentacaoDocumento` GROUP BY `cRegistradoraAbertura`) d
    ON d.`cRegistradoraAbertura` = a.`cRegistradoraAbertura`
