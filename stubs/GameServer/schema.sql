-- Stand-in for the game server's database: the tables and the SQL functions that the client calls.
-- Loaded by .ci/run and by the start script into the database "game".

create table if not exists settings (name text primary key, value text not null);
insert into settings values ('lock_version', '1.2.2'), ('version', '1.2.2') on conflict do nothing;

-- The oldest game version that may still play; a newer one makes older clients update.
create or replace function GetLockVersion() returns table(version text) language sql as
$$ select value from settings where name = 'lock_version' $$;

-- The newest game version.
create or replace function GetVersion() returns text language sql as
$$ select value from settings where name = 'version' $$;

create table if not exists saves (id text primary key, version bigint not null, data text not null);

create or replace function GetSaveVersion(player text) returns table(version bigint) language sql as
$$ select coalesce((select version from saves where id = player), 0) $$;

create or replace function GetSave(player text) returns table(data text) language sql as
$$ select data from saves where id = player $$;

-- Keeps the newer save only.
create or replace function SetSave(player text, save_version bigint, save_data text) returns void language sql as
$$ insert into saves values (player, save_version, save_data)
   on conflict (id) do update set version = excluded.version, data = excluded.data where saves.version <= excluded.version $$;

create table if not exists users (
    id text primary key, name text, exp integer not null default 0, region text, equip text, tank integer not null default 0,
    tech text, gamestart integer not null default 0, gamewon integer not null default 0, death integer not null default 0,
    kill integer not null default 0, accu real not null default 0, moneygain integer not null default 0,
    league integer not null default 0, clan text, updated timestamp not null default now());

create table if not exists clans (id serial primary key, name text unique not null, owner text not null, created timestamp not null default now());

create or replace function updateUser(player text, player_name text, player_exp integer, player_region text, player_equip text, player_tank integer,
    player_tech text, player_gamestart integer, player_gamewon integer, player_death integer, player_kill integer, player_accu real, player_moneygain integer)
returns table(id text, name text, exp integer, region text, equip text, tank integer, tech text, gamestart integer, gamewon integer, death integer,
    kill integer, accu real, moneygain integer, league integer, clan text, clanname text) language sql as
$$ insert into users as u (id, name, exp, region, equip, tank, tech, gamestart, gamewon, death, kill, accu, moneygain)
   values (player, player_name, player_exp, player_region, player_equip, player_tank, player_tech, player_gamestart, player_gamewon, player_death, player_kill, player_accu, player_moneygain)
   on conflict (id) do update set name = excluded.name, exp = excluded.exp, region = excluded.region, equip = excluded.equip, tank = excluded.tank,
      tech = excluded.tech, gamestart = excluded.gamestart, gamewon = excluded.gamewon, death = excluded.death, kill = excluded.kill,
      accu = excluded.accu, moneygain = excluded.moneygain, updated = now();
   select u.id, u.name, u.exp, u.region, u.equip, u.tank, u.tech, u.gamestart, u.gamewon, u.death, u.kill, u.accu, u.moneygain, u.league, u.clan, c.name
   from users u left join clans c on c.id::text = u.clan where u.id = player $$;

-- Rewards of ended week leagues that the player has not taken yet: reward is the place group (0 relegated, 1 stayed, 2 promoted).
create table if not exists league_rewards (id serial primary key, player text not null, league integer not null, reward integer not null, taken boolean not null default false);

-- The player's league, with the reward of an ended week when one waits; asking takes the reward.
create or replace function getWeekLeagueRewardsTest(player text) returns table(league integer, reward integer) language sql as
$$ with pending as (
       update league_rewards set taken = true
       where id = (select id from league_rewards where league_rewards.player = getWeekLeagueRewardsTest.player and not taken order by id limit 1)
       returning reward)
   select coalesce((select u.league from users u where u.id = player), 0), (select reward from pending) $$;
