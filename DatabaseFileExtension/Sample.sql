CREATE TABLE myTable (ID INTEGER PRIMARY KEY, Title TEXT, Author TEXT, Year INTEGER);
INSERT INTO myTable VALUES (1, 'A Tale of Two Cities', 'Charles Dickens', 1859);
INSERT INTO myTable VALUES (2, 'Moby-Dick', 'Herman Melville', 1851);
INSERT INTO myTable VALUES (3, 'Pride and Prejudice', 'Jane Austen', 1813);
