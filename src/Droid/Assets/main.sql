-- Partner database shipped with the app (sample data, fictional).
CREATE TABLE Categories(Id INTEGER PRIMARY KEY,NameDe TEXT,NameEn TEXT);
CREATE TABLE Brands(Id INTEGER PRIMARY KEY,Name TEXT,CategoryId INTEGER);
CREATE TABLE Partners(Id INTEGER PRIMARY KEY,Name TEXT,Street TEXT,ZipCode TEXT,City TEXT,Country TEXT,Phone TEXT,Email TEXT,Fax TEXT,Web TEXT,Latitude REAL,Longitude REAL,FormattedAddress TEXT,ReplacementCar INTEGER,PickupReturnRadius INTEGER,FreeCarWash INTEGER,FreeUvv INTEGER);
CREATE TABLE PartnerBrands(PartnerId INTEGER,BrandId INTEGER,PRIMARY KEY(PartnerId,BrandId));
CREATE TABLE meta(exportdate TEXT);
CREATE TABLE timeline_events(id INTEGER,vehicle_id INTEGER,driver_id INTEGER NULL,event_type INTEGER,event_time BIGINT,title TEXT,subtitle TEXT,description TEXT,kilometer NUMERIC NULL,json TEXT,partner_id INTEGER NULL);
INSERT INTO Categories VALUES(1,'Glasreparatur','Glass repair'),(2,'Mietwagen','Rental car'),(3,'Reifen','Tires'),(4,'Tankstelle','Filling station'),(5,'Werkstatt','Workshop');
INSERT INTO Brands VALUES
(1,'Glasklar',1),
(2,'Scheibenblick',1),
(3,'Autofit',1),
(4,'Mietmobil',2),
(5,'Fahrfix',2),
(6,'Continental',3),
(7,'Michelin',3),
(8,'Reifenwelt',3),
(9,'Autofit',3),
(10,'Aral',4),
(11,'Shell',4),
(12,'Esso',4),
(13,'Total',4),
(14,'Jet',4),
(15,'Audi',5),
(16,'BMW',5),
(17,'Ford',5),
(18,'Mercedes-Benz',5),
(19,'Opel',5),
(20,'Skoda',5),
(21,'VW',5);
INSERT INTO Partners VALUES
(1,'Glasklar Altona','Stresemannstraße 200','22769','Hamburg','DE','040 5551101','altona@glasklar.example',NULL,'www.glasklar.example',53.5663,9.9398,'Stresemannstraße 200, 22769 Hamburg',0,0,0,0),
(2,'Glasklar Wandsbek','Wandsbeker Chaussee 100','22089','Hamburg','DE','040 5551102',NULL,NULL,NULL,53.5712,10.0405,'Wandsbeker Chaussee 100, 22089 Hamburg',0,0,0,0),
(3,'Scheibenblick Harburg','Buxtehuder Straße 30','21073','Hamburg','DE','040 5551103','info@scheibenblick.example','040 5551199',NULL,53.4621,9.9752,'Buxtehuder Straße 30, 21073 Hamburg',0,0,0,0),
(4,'Scheibenblick Lokstedt','Lokstedter Steindamm 40','22529','Hamburg','DE',NULL,'lokstedt@scheibenblick.example',NULL,NULL,53.5941,9.9623,'Lokstedter Steindamm 40, 22529 Hamburg',0,0,0,0),
(5,'Mietmobil City Süd','Amsinckstraße 40','20097','Hamburg','DE','040 5552201','city@mietmobil.example',NULL,'www.mietmobil.example',53.5471,10.0198,'Amsinckstraße 40, 20097 Hamburg',0,0,0,0),
(6,'Mietmobil Fuhlsbüttel','Alsterkrugchaussee 400','22335','Hamburg','DE','040 5552202',NULL,NULL,NULL,53.6172,9.9981,'Alsterkrugchaussee 400, 22335 Hamburg',0,0,0,0),
(7,'Fahrfix Bahrenfeld','Bahrenfelder Chaussee 90','22761','Hamburg','DE','040 5552203','bahrenfeld@fahrfix.example',NULL,NULL,53.5652,9.9147,'Bahrenfelder Chaussee 90, 22761 Hamburg',0,0,0,0),
(8,'Fahrfix Billstedt','Billstedter Hauptstraße 40','22111','Hamburg','DE',NULL,NULL,NULL,'www.fahrfix.example',53.5418,10.1096,'Billstedter Hauptstraße 40, 22111 Hamburg',0,0,0,0),
(9,'Reifenwelt Eidelstedt','Pinneberger Chaussee 40','22523','Hamburg','DE','040 5553301','eidelstedt@reifenwelt.example',NULL,NULL,53.6043,9.8971,'Pinneberger Chaussee 40, 22523 Hamburg',0,0,0,0),
(10,'Reifenwelt Barmbek','Fuhlsbüttler Straße 300','22307','Hamburg','DE','040 5553302',NULL,NULL,NULL,53.5968,10.0402,'Fuhlsbüttler Straße 300, 22307 Hamburg',0,0,0,0),
(11,'Reifen Kröger','Sieker Landstraße 120','22143','Hamburg','DE','040 5553303','info@reifen-kroeger.example','040 5553399',NULL,53.5902,10.1748,'Sieker Landstraße 120, 22143 Hamburg',0,0,0,0),
(12,'Pneuhaus Wilhelmsburg','Georg-Wilhelm-Straße 200','21107','Hamburg','DE',NULL,NULL,NULL,NULL,53.4953,10.0047,'Georg-Wilhelm-Straße 200, 21107 Hamburg',0,0,0,0),
(13,'Autofit Horn','Horner Landstraße 250','22111','Hamburg','DE','040 5553305','horn@autofit.example',NULL,'www.autofit.example',53.5551,10.0851,'Horner Landstraße 250, 22111 Hamburg',0,0,0,0),
(14,'Autofit Niendorf','Garstedter Weg 30','22453','Hamburg','DE','040 5553306',NULL,NULL,NULL,53.6138,9.9546,'Garstedter Weg 30, 22453 Hamburg',0,0,0,0),
(15,'Reifenwelt Köln','Aachener Straße 500','50933','Köln','DE','0221 5553307','koeln@reifenwelt.example',NULL,NULL,50.9372,6.8903,'Aachener Straße 500, 50933 Köln',0,0,0,0),
(16,'Aral Kieler Straße','Kieler Straße 12','22769','Hamburg','DE','040 5554401',NULL,NULL,NULL,53.5752,9.9449,'Kieler Straße 12, 22769 Hamburg',0,0,0,0),
(17,'Aral Bramfeld','Bramfelder Chaussee 200','22177','Hamburg','DE','040 5554402',NULL,NULL,NULL,53.6051,10.0703,'Bramfelder Chaussee 200, 22177 Hamburg',0,0,0,0),
(18,'Aral Harburg','Winsener Straße 60','21077','Hamburg','DE',NULL,NULL,NULL,NULL,53.4554,9.9897,'Winsener Straße 60, 21077 Hamburg',0,0,0,0),
(19,'Shell Holstenstraße','Holstenstraße 80','22765','Hamburg','DE','040 5554404','holsten@tankstelle.example',NULL,NULL,53.5574,9.9393,'Holstenstraße 80, 22765 Hamburg',0,0,0,0),
(20,'Shell Langenhorn','Langenhorner Chaussee 300','22419','Hamburg','DE','040 5554405',NULL,NULL,NULL,53.6448,10.0102,'Langenhorner Chaussee 300, 22419 Hamburg',0,0,0,0),
(21,'Shell Rahlstedt','Rahlstedter Straße 150','22143','Hamburg','DE',NULL,NULL,NULL,NULL,53.6003,10.1497,'Rahlstedter Straße 150, 22143 Hamburg',0,0,0,0),
(22,'Esso Osdorf','Osdorfer Landstraße 120','22549','Hamburg','DE','040 5554407',NULL,NULL,NULL,53.5671,9.8702,'Osdorfer Landstraße 120, 22549 Hamburg',0,0,0,0),
(23,'Esso Hammerbrook','Süderstraße 100','20097','Hamburg','DE','040 5554408','hammerbrook@tankstelle.example',NULL,NULL,53.5472,10.0351,'Süderstraße 100, 20097 Hamburg',0,0,0,0),
(24,'Esso Jenfeld','Jenfelder Allee 60','22043','Hamburg','DE',NULL,NULL,NULL,NULL,53.5719,10.1302,'Jenfelder Allee 60, 22043 Hamburg',0,0,0,0),
(25,'Total Hoheluft','Hoheluftchaussee 100','20253','Hamburg','DE','040 5554410',NULL,NULL,NULL,53.5821,9.9754,'Hoheluftchaussee 100, 20253 Hamburg',0,0,0,0),
(26,'Total Billwerder','Mittlerer Landweg 20','21033','Hamburg','DE','040 5554411',NULL,NULL,NULL,53.5052,10.1698,'Mittlerer Landweg 20, 21033 Hamburg',0,0,0,0),
(27,'Jet Steilshoop','Steilshooper Straße 150','22305','Hamburg','DE',NULL,NULL,NULL,NULL,53.5918,10.0503,'Steilshooper Straße 150, 22305 Hamburg',0,0,0,0),
(28,'Jet Schnelsen','Holsteiner Chaussee 230','22457','Hamburg','DE','040 5554413',NULL,NULL,NULL,53.6322,9.9053,'Holsteiner Chaussee 230, 22457 Hamburg',0,0,0,0),
(29,'Aral Landsberger Allee','Landsberger Allee 200','10367','Berlin','DE','030 5554414',NULL,NULL,NULL,52.5291,13.4702,'Landsberger Allee 200, 10367 Berlin',0,0,0,0),
(30,'Shell Bremen','Stresemannstraße 20','28207','Bremen','DE','0421 5554415',NULL,NULL,NULL,53.0802,8.8451,'Stresemannstraße 20, 28207 Bremen',0,0,0,0),
(31,'Autohaus Nord VW','Kollaustraße 150','22453','Hamburg','DE','040 5555501','vw@autohaus-nord.example','040 5555599','www.autohaus-nord.example',53.6091,9.9582,'Kollaustraße 150, 22453 Hamburg',1,25,1,1),
(32,'Autohaus Nord Audi','Kollaustraße 150','22453','Hamburg','DE','040 5555502','audi@autohaus-nord.example','040 5555599','www.autohaus-nord.example',53.6091,9.9582,'Kollaustraße 150, 22453 Hamburg',1,25,1,0),
(33,'BMW Service Wandsbek','Wandsbeker Marktstraße 50','22041','Hamburg','DE','040 5555503','service@bmw-wandsbek.example',NULL,NULL,53.5724,10.0681,'Wandsbeker Marktstraße 50, 22041 Hamburg',1,10,0,1),
(34,'Ford Hansa Garage','Spaldingstraße 150','20097','Hamburg','DE','040 5555504',NULL,NULL,NULL,53.5483,10.0254,'Spaldingstraße 150, 20097 Hamburg',0,10,0,0),
(35,'Sternwerk Nedderfeld','Nedderfeld 70','22529','Hamburg','DE','040 5555505','nedderfeld@sternwerk.example',NULL,'www.sternwerk.example',53.6052,9.9803,'Nedderfeld 70, 22529 Hamburg',1,25,1,1),
(36,'Sternwerk Billhorn','Billhorner Brückenstraße 40','20539','Hamburg','DE','040 5555506',NULL,NULL,NULL,53.5392,10.0301,'Billhorner Brückenstraße 40, 20539 Hamburg',0,0,1,0),
(37,'Opel Bergmann','Friedrich-Ebert-Damm 150','22047','Hamburg','DE',NULL,NULL,NULL,NULL,53.5934,10.0951,'Friedrich-Ebert-Damm 150, 22047 Hamburg',0,0,0,0),
(38,'Kfz Petersen','Max-Brauer-Allee 150','22765','Hamburg','DE','040 5555508',NULL,NULL,NULL,53.5562,9.9361,'Max-Brauer-Allee 150, 22765 Hamburg',0,0,0,0),
(39,'Autoservice Luruper','Luruper Hauptstraße 90','22547','Hamburg','DE','040 5555509','info@autoservice-lurup.example',NULL,NULL,53.5883,9.8803,'Luruper Hauptstraße 90, 22547 Hamburg',0,10,0,1),
(40,'Werkstatt Hufner','Hufnerstraße 40','22083','Hamburg','DE',NULL,'hufner@werkstatt.example',NULL,NULL,53.5803,10.0399,'Hufnerstraße 40, 22083 Hamburg',0,0,0,0),
(41,'Autohaus Rodigallee','Rodigallee 250','22043','Hamburg','DE','040 5555511',NULL,NULL,NULL,53.5781,10.1202,'Rodigallee 250, 22043 Hamburg',1,25,0,0),
(42,'Skoda Tangstedt','Tangstedter Landstraße 200','22417','Hamburg','DE','040 5555512',NULL,NULL,NULL,53.6401,10.0253,'Tangstedter Landstraße 200, 22417 Hamburg',0,10,1,0),
(43,'Kfz Meyer Wilhelmsburg','Veringstraße 100','21107','Hamburg','DE','040 5555513',NULL,NULL,NULL,53.5001,9.9953,'Veringstraße 100, 21107 Hamburg',0,0,0,0),
(44,'Autohaus Spree','Sonnenallee 150','12059','Berlin','DE','030 5555514','info@autohaus-spree.example',NULL,NULL,52.4803,13.4502,'Sonnenallee 150, 12059 Berlin',1,25,1,1),
(45,'Isar Motoren','Landsberger Straße 300','80687','München','DE','089 5555515',NULL,NULL,NULL,48.1412,11.5051,'Landsberger Straße 300, 80687 München',0,10,0,0);
INSERT INTO PartnerBrands VALUES
(1,1),(2,1),(3,2),(4,2),(5,4),(6,4),(7,5),(8,5),(9,8),(9,6),(10,8),(10,7),(11,6),(12,7),(13,9),(13,3),(14,9),(15,8),(16,10),(17,10),(18,10),(19,11),(20,11),(21,11),(22,12),(23,12),(24,12),(25,13),(26,13),(27,14),(28,14),(29,10),(30,11),(31,21),(31,20),(32,15),(33,16),(34,17),(35,18),(36,18),(37,19),(38,19),(38,17),(39,21),(39,20),(40,16),(40,15),(41,17),(41,21),(42,20),(43,19),(43,21),(44,21),(44,15),(45,16);
INSERT INTO meta VALUES('2026-11-30 04:00');
