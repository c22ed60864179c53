-- Lược đồ SQLite của quanlixeEntities và dữ liệu danh mục ban đầu (chưa có lệnh điều xe).
CREATE TABLE ChucVu (
    ChucVuID INT PRIMARY KEY,
    TenChucVu NVARCHAR(100)
);
CREATE TABLE LaiXe (
    LaiXeID INT PRIMARY KEY,
    HoTenLaiXe NVARCHAR(100)
);
CREATE TABLE NguoiDungXe (
    HoTenNguoiDungXeID INT PRIMARY KEY,
    HoTenNguoiDungXe NVARCHAR(100),
    DonViCongTac NVARCHAR(200)
);
CREATE TABLE Xe (
    BienKiemSoatID NVARCHAR(20) PRIMARY KEY,
    TenBienKiemSoat NVARCHAR(20),
    LoaiNhienLieu NVARCHAR(10),
    DinhMuc100km FLOAT
);
CREATE TABLE LenhDieuXe (
    ID INT PRIMARY KEY,
    LaiXeID INT REFERENCES LaiXe (LaiXeID),
    BienKiemSoatID NVARCHAR(20) REFERENCES Xe (BienKiemSoatID),
    HoTenNguoiDungXeID INT REFERENCES NguoiDungXe (HoTenNguoiDungXeID),
    ChucVuID INT REFERENCES ChucVu (ChucVuID),
    DiaDiemCongTac NVARCHAR(200),
    NoiDungCongViec NVARCHAR(500),
    CanBoDiCung NVARCHAR(200),
    NgayDi DATETIME,
    NgayVe DATETIME,
    TongSoKMDaDi FLOAT,
    NhienLieuDaCap FLOAT,
    LoaiNhienLieu NVARCHAR(10),
    TongSoKMThucTe FLOAT,
    NhienLieuSuDungThucTe FLOAT,
    NhienLieuConLai FLOAT,
    Status BIT
);

INSERT INTO ChucVu VALUES (1, 'Giám đốc'), (2, 'Phó Giám đốc'), (3, 'Chánh Văn phòng'), (4, 'Chuyên viên');
INSERT INTO LaiXe VALUES (1, 'Nguyễn Văn An'), (2, 'Trần Minh Đức'), (3, 'Lê Hoàng Nam');
INSERT INTO NguoiDungXe VALUES
    (1, 'Phạm Thị Hoa', 'Văn phòng Sở'),
    (2, 'Hoàng Văn Long', 'Phòng Bưu chính, Viễn thông'),
    (3, 'Vũ Thị Lan', 'Thanh tra Sở');
INSERT INTO Xe VALUES
    ('77A-001.23', '77A-001.23', 'A95', 8),
    ('77A-045.67', '77A-045.67', 'A92', 10),
    ('77B-123.45', '77B-123.45', 'A95', 12.5);
