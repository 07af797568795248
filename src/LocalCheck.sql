-- CheckDate: text as 'yyyy-MM-dd HH:mm:ss'.
CREATE TABLE LocalCheck (CheckID TEXT PRIMARY KEY, CheckDate TEXT, Vip_Card TEXT, Dealed INTEGER);
CREATE TABLE CheckSPromoEx (CheckID TEXT, SPromoID TEXT);
