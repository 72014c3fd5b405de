-- Core Services repository schema (PostgreSQL).
-- Run by RepositoryManager.Initialize when the repository is new or older than this script;
-- every statement may run again on an existing repository.

CREATE TABLE IF NOT EXISTS repository_info (
    version text NOT NULL
);
INSERT INTO repository_info (version) SELECT '0' WHERE NOT EXISTS (SELECT 1 FROM repository_info);

CREATE OR REPLACE FUNCTION f_GetRepositoryVersion() RETURNS text
    LANGUAGE sql STABLE AS 'SELECT version FROM repository_info LIMIT 1';

-- Settings kept in the repository (e.g. DBADashboardVisibility).
CREATE TABLE IF NOT EXISTS settings (
    name  text PRIMARY KEY,
    value text
);
INSERT INTO settings (name, value) VALUES ('DBADashboardVisibility', '1') ON CONFLICT (name) DO NOTHING;

-- Registered product instances: one row per registration of a product (name, version, instance name).
CREATE TABLE IF NOT EXISTS products (
    id                    serial PRIMARY KEY,
    name                  text NOT NULL,
    short_name            text,
    version               text NOT NULL,
    instance_name         text NOT NULL,
    location              text,
    registering_user      text,
    registration_date     timestamp NOT NULL DEFAULT (now() AT TIME ZONE 'utc'),
    connection_user       text,
    connection_password   text,            -- EncryptionHelper.QuickEncrypt
    status                text,
    rest_url              text,
    web_url               text,
    jar_file              text,
    description           text,
    default_page          text,
    rest_file             text
);

CREATE TABLE IF NOT EXISTS roles (
    id          serial PRIMARY KEY,
    product_id  integer NOT NULL REFERENCES products (id) ON DELETE CASCADE,
    name        text NOT NULL,
    description text,
    UNIQUE (product_id, name)
);

-- Users and groups. Id 2 is the ServiceUser that Core Services signs its own requests as.
CREATE TABLE IF NOT EXISTS users (
    id         serial PRIMARY KEY,
    account    text NOT NULL,
    user_type  text NOT NULL DEFAULT 'U',
    is_enabled boolean NOT NULL DEFAULT true,
    sid        text
);
CREATE UNIQUE INDEX IF NOT EXISTS users_account ON users (lower(account));
INSERT INTO users (id, account, user_type, is_enabled) VALUES (2, 'ServiceUser', 'A', true) ON CONFLICT DO NOTHING;
SELECT setval(pg_get_serial_sequence('users', 'id'), GREATEST(2, (SELECT max(id) FROM users)));

-- A role held by a user on a product.
CREATE TABLE IF NOT EXISTS permissions (
    id         serial PRIMARY KEY,
    user_id    integer NOT NULL REFERENCES users (id) ON DELETE CASCADE,
    role_id    integer NOT NULL REFERENCES roles (id) ON DELETE CASCADE,
    product_id integer NOT NULL REFERENCES products (id) ON DELETE CASCADE,
    UNIQUE (user_id, role_id, product_id)
);

-- Monitored server instances, discovered or managed. A deleted instance keeps its row
-- (deleted_on set) until grooming removes it after InstanceDeletionInterval minutes.
CREATE TABLE IF NOT EXISTS instances (
    id         serial PRIMARY KEY,
    name       text NOT NULL,
    owner      text,
    location   text,
    is_managed boolean NOT NULL DEFAULT false,
    deleted_on timestamp
);
CREATE UNIQUE INDEX IF NOT EXISTS instances_name ON instances (lower(name));

-- The instances a product manages.
CREATE TABLE IF NOT EXISTS product_instances (
    product_id  integer NOT NULL REFERENCES products (id) ON DELETE CASCADE,
    instance_id integer NOT NULL REFERENCES instances (id) ON DELETE CASCADE,
    PRIMARY KEY (product_id, instance_id)
);

CREATE TABLE IF NOT EXISTS tags (
    id   serial PRIMARY KEY,
    name text NOT NULL
);
CREATE UNIQUE INDEX IF NOT EXISTS tags_name ON tags (lower(name));

CREATE TABLE IF NOT EXISTS instance_tags (
    instance_id integer NOT NULL REFERENCES instances (id) ON DELETE CASCADE,
    tag_id      integer NOT NULL REFERENCES tags (id) ON DELETE CASCADE,
    PRIMARY KEY (instance_id, tag_id)
);

-- Alerts raised by products. A cleared alert keeps its row (deleted_on set) so that the same
-- alert raised again is un-deleted; grooming removes it after InstanceDeletionInterval minutes.
CREATE TABLE IF NOT EXISTS alerts (
    id            serial PRIMARY KEY,
    product_id    integer NOT NULL REFERENCES products (id) ON DELETE CASCADE,
    instance_name text,
    category      text,
    severity      integer NOT NULL DEFAULT 0,
    summary       text,
    description   text,
    occurred_on   timestamp NOT NULL DEFAULT (now() AT TIME ZONE 'utc'),
    deleted_on    timestamp
);
CREATE INDEX IF NOT EXISTS alerts_product ON alerts (product_id);

-- Dashboard: widgets registered by products, views made of columns, and the widgets placed in them.
CREATE TABLE IF NOT EXISTS widgets (
    id             serial PRIMARY KEY,
    product_id     integer NOT NULL REFERENCES products (id) ON DELETE CASCADE,
    name           text NOT NULL,
    description    text,
    type           text,
    data_uri       text,
    settings       text,
    default_column integer NOT NULL DEFAULT 0,
    UNIQUE (product_id, name)
);

CREATE TABLE IF NOT EXISTS views (
    id   serial PRIMARY KEY,
    name text NOT NULL
);
INSERT INTO views (id, name) VALUES (1, 'Dashboard') ON CONFLICT DO NOTHING;
SELECT setval(pg_get_serial_sequence('views', 'id'), GREATEST(1, (SELECT max(id) FROM views)));

CREATE TABLE IF NOT EXISTS view_columns (
    id            serial PRIMARY KEY,
    view_id       integer NOT NULL REFERENCES views (id) ON DELETE CASCADE,
    column_number integer NOT NULL,
    UNIQUE (view_id, column_number)
);
INSERT INTO view_columns (view_id, column_number) VALUES (1, 1), (1, 2), (1, 3) ON CONFLICT DO NOTHING;

CREATE TABLE IF NOT EXISTS column_widgets (
    column_id integer NOT NULL REFERENCES view_columns (id) ON DELETE CASCADE,
    widget_id integer NOT NULL REFERENCES widgets (id) ON DELETE CASCADE,
    position  integer NOT NULL DEFAULT 0,
    settings  text,
    PRIMARY KEY (column_id, widget_id)
);

-- Order of the product tabs, as the dashboard sends it.
CREATE TABLE IF NOT EXISTS tab_order (
    name  text PRIMARY KEY,
    value text
);
