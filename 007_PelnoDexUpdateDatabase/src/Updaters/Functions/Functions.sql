-- The ERP's financial functions, called as dbo.F(...): on MariaDB, functions of the database dbo.
-- Days late are the whole days from the due date to the calculation date less the grace days
-- (none below zero), as the PDV counts a customer's days late.
CREATE DATABASE IF NOT EXISTS dbo;

-- Interest on a capital at a daily rate (percent) over the days late: simple,
-- capital * rate / 100 * days, or compounded each day, capital * ((1 + rate / 100) ^ days - 1).
CREATE OR REPLACE FUNCTION dbo.CalcularJuros(valorCapital DECIMAL(18,4), porcentagemJuros DECIMAL(18,6), dataVencimento DATETIME,
    dataCalculoJuros DATETIME, diasCarencia INT, calcularComoJurosComposto BOOLEAN)
RETURNS DECIMAL(18,2) DETERMINISTIC NO SQL
RETURN ROUND(CASE
    WHEN calcularComoJurosComposto THEN valorCapital * (POW(1 + porcentagemJuros / 100, GREATEST(DATEDIFF(dataCalculoJuros, dataVencimento) - diasCarencia, 0)) - 1)
    ELSE valorCapital * porcentagemJuros / 100 * GREATEST(DATEDIFF(dataCalculoJuros, dataVencimento) - diasCarencia, 0)
END, 2);

-- The fine: the rate (percent) of the capital once, when there are days late.
CREATE OR REPLACE FUNCTION dbo.CalcularMulta(valorCapital DECIMAL(18,4), porcentagemMulta DECIMAL(18,6), dataVencimento DATETIME,
    dataCalculoMulta DATETIME, diasCarencia INT)
RETURNS DECIMAL(18,2) DETERMINISTIC NO SQL
RETURN ROUND(IF(DATEDIFF(dataCalculoMulta, dataVencimento) - diasCarencia > 0, valorCapital * porcentagemMulta / 100, 0), 2);
