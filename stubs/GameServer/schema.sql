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

create sequence if not exists clan_ids;
create table if not exists clans (id text primary key default 'clan' || nextval('clan_ids'), name text unique not null, owner text, created timestamp not null default now());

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
   from users u left join clans c on c.id = u.clan where u.id = player $$;


-- The columns of a player as the client reads them (DataBaseManager.PlayerSnapshot).
create or replace view players as
select u.id, u.name, u.exp, u.region, u.equip, u.tank, u.tech, u.gamestart, u.gamewon, u.death, u.kill, u.accu, u.moneygain, u.league, u.clan, c.name as clanname
from users u left join clans c on c.id = u.clan;

-- The world top by experience: the first 100, and the asking player wherever he stands.
create or replace function getTop(player text)
returns table(id text, name text, exp integer, region text, equip text, tank integer, tech text, gamestart integer, gamewon integer, death integer,
    kill integer, accu real, moneygain integer, league integer, clan text, clanname text, place integer) language sql as
$$ select * from (select p.*, rank() over (order by p.exp desc)::integer as place from players p) t where t.place <= 100 or t.id = player order by t.place $$;

-- The same top among the players of one region.
create or replace function getTopLocal(player text, player_region text)
returns table(id text, name text, exp integer, region text, equip text, tank integer, tech text, gamestart integer, gamewon integer, death integer,
    kill integer, accu real, moneygain integer, league integer, clan text, clanname text, place integer) language sql as
$$ select * from (select p.*, rank() over (order by p.exp desc)::integer as place from players p where p.region = player_region) t
   where t.place <= 100 or t.id = player order by t.place $$;

-- Week leagues run from Monday 03:00 to the next. A player joins the week of his league when he first asks for it;
-- his gains are counted from what he had then.
create table if not exists week_league (player text not null, week timestamp not null, league integer not null,
    start_exp integer not null, start_kill integer not null, start_won integer not null, rewarded boolean not null default false, primary key (player, week));

create or replace function currentWeek() returns timestamp language sql as
$$ select date_trunc('week', now() at time zone 'utc' - interval '3 hours') + interval '3 hours' $$;

-- The places of a week's league group, by the experience gained in the week.
create or replace function weekGroup(group_week timestamp, group_league integer)
returns table(id text, name text, exp integer, region text, equip text, tank integer, tech text, gamestart integer, gamewon integer, death integer,
    kill integer, accu real, moneygain integer, league integer, clan text, clanname text, place integer, deltaexp integer, deltakill integer, deltawon integer) language sql as
$$ select p.*, (row_number() over (order by p.exp - w.start_exp desc, w.player))::integer,
       p.exp - w.start_exp, p.kill - w.start_kill, p.gamewon - w.start_won
   from week_league w join players p on p.id = w.player where w.week = group_week and w.league = group_league $$;

create or replace function getWeekLeagueExp(player text)
returns table(id text, name text, exp integer, region text, equip text, tank integer, tech text, gamestart integer, gamewon integer, death integer,
    kill integer, accu real, moneygain integer, league integer, clan text, clanname text, place integer, deltaexp integer, deltakill integer, deltawon integer) language plpgsql as
$$ begin
   insert into week_league (player, week, league, start_exp, start_kill, start_won)
       select u.id, currentWeek(), u.league, u.exp, u.kill, u.gamewon from users u where u.id = player
       on conflict do nothing;
   return query select g.* from week_league w, weekGroup(w.week, w.league) g where w.player = getWeekLeagueExp.player and w.week = currentWeek() order by g.place;
end $$;

-- The player's league, with the reward of his last ended week when it is not taken yet: 2 for the first five places
-- (up a league), 0 for the last five (down a league), 1 between. Asking takes the reward.
create or replace function getWeekLeagueRewardsTest(player text) returns table(league integer, reward integer) language plpgsql as
$$ declare
   ended record; place integer; members integer; result integer;
begin
   select * into ended from week_league w where w.player = getWeekLeagueRewardsTest.player and w.week < currentWeek() and not w.rewarded order by w.week desc limit 1;
   if found then
       select g.place into place from weekGroup(ended.week, ended.league) g where g.id = player;
       select count(*) into members from week_league w where w.week = ended.week and w.league = ended.league;
       result := case when place <= 5 then 2 when place > greatest(members - 5, 5) then 0 else 1 end;
       update week_league w set rewarded = true where w.player = getWeekLeagueRewardsTest.player and w.week <= ended.week;
       update users u set league = greatest(0, least(4, ended.league + result - 1)) where u.id = player;
   end if;
   return query select coalesce((select u.league from users u where u.id = player), 0), result;
end $$;

-- Players whose experience lies between the two values, at random, for the bots of a battle.
create or replace function getBots(min_exp integer, max_exp integer, bots integer)
returns table(id text, name text, exp integer, region text, equip text, tank integer, tech text, gamestart integer, gamewon integer, death integer,
    kill integer, accu real, moneygain integer, league integer, clan text, clanname text) language sql as
$$ select * from players p where p.exp between min_exp and max_exp order by random() limit bots $$;

-- Chat: messages after the last one that the client has, the newest 50, marked 1 for the asking player's own,
-- 0 for others in the common chat and 2 in the clan chat.
create table if not exists chat (id bigserial primary key, sender text not null, clan text, message text not null, sendtime timestamp not null default (now() at time zone 'utc'));

create or replace function getcommonchat(last_id bigint, player text) returns table(id bigint, name text, sendtime timestamp, message text, texttype integer) language sql as
$$ select * from (select c.id, u.name, c.sendtime, c.message, case when c.sender = player then 1 else 0 end
   from chat c join users u on u.id = c.sender where c.clan is null and c.id > last_id order by c.id desc limit 50) t order by t.id $$;

create or replace function getclanchat(last_id bigint, player text) returns table(id bigint, name text, sendtime timestamp, message text, texttype integer) language sql as
$$ select * from (select c.id, u.name, c.sendtime, c.message, case when c.sender = player then 1 else 2 end
   from chat c join users u on u.id = c.sender where c.clan = (select clan from users where users.id = player) and c.id > last_id order by c.id desc limit 50) t order by t.id $$;

create or replace function sendcommonchat(player text, text_message text) returns void language sql as
$$ insert into chat (sender, message) select player, left(text_message, 250) where text_message <> '' $$;

create or replace function sendclanchat(player text, text_message text) returns void language sql as
$$ insert into chat (sender, clan, message) select player, u.clan, left(text_message, 250) from users u where u.id = player and u.clan is not null and text_message <> '' $$;

-- Clans: the score of a clan is its members' experience. A negative top_count gives every clan (the search).
create or replace function getClansTop(player text, top_count integer)
returns table(place integer, members integer, score integer, id text, name text, owner text, ownerid text) language sql as
$$ select * from (select (rank() over (order by coalesce(sum(u.exp), 0) desc))::integer, count(u.id)::integer, coalesce(sum(u.exp), 0)::integer,
       c.id, c.name, o.name, c.owner
   from clans c left join users u on u.clan = c.id left join users o on o.id = c.owner group by c.id, c.name, o.name, c.owner) t
   order by 1 limit case when top_count < 0 then null else top_count end $$;

create or replace function getClanMembers(clan_id text)
returns table(id text, name text, exp integer, region text, equip text, tank integer, tech text, gamestart integer, gamewon integer, death integer,
    kill integer, accu real, moneygain integer, league integer, clan text, clanname text, score integer, place integer) language sql as
$$ select p.*, p.exp, (rank() over (order by p.exp desc))::integer from players p where p.clan = clan_id order by p.exp desc $$;

create or replace function getMyClan(player text) returns table(place integer, members integer, score integer, id text, name text, owner text, ownerid text) language sql as
$$ select coalesce((select t.place from getClansTop(player, -1) t join users u on u.clan = t.id where u.id = player), 0),
       coalesce((select t.members from getClansTop(player, -1) t join users u on u.clan = t.id where u.id = player), 0),
       coalesce((select t.score from getClansTop(player, -1) t join users u on u.clan = t.id where u.id = player), 0),
       coalesce((select u.clan from users u where u.id = player), 'noclan'),
       (select c.name from clans c join users u on u.clan = c.id where u.id = player),
       (select o.name from clans c join users u on u.clan = c.id join users o on o.id = c.owner where u.id = player),
       (select c.owner from clans c join users u on u.clan = c.id where u.id = player) $$;

-- The owner removes a member: DONE, or the reason it cannot be done.
create or replace function kickFromClan(owner_id text, member_id text, clan_id text) returns table(result text) language plpgsql as
$$ begin
   if not exists (select 1 from users where id = owner_id) then return query select 'ERROR_NotAutorized'; return; end if;
   if not exists (select 1 from clans where id = clan_id) then return query select 'ERROR_ClanNotExist'; return; end if;
   if not exists (select 1 from clans where id = clan_id and owner = owner_id) then return query select 'ERROR_IsNotOwner'; return; end if;
   if owner_id = member_id or not exists (select 1 from users where id = member_id and clan = clan_id) then return query select 'ERROR_WrongUserId'; return; end if;
   update users set clan = null where id = member_id;
   return query select 'DONE';
end $$;

-- A new clan with its owner as the first member: its id, or nothing when the name is taken or the owner is in a clan.
create or replace function createClan(owner_id text, clan_name text) returns table(id text) language plpgsql as
$$ declare new_id text;
begin
   if exists (select 1 from clans c where lower(c.name) = lower(clan_name)) or exists (select 1 from users u where u.id = owner_id and u.clan is not null) then
       return query select null::text; return;
   end if;
   insert into clans (name, owner) values (clan_name, owner_id) returning clans.id into new_id;
   update users set clan = new_id where users.id = owner_id;
   return query select new_id;
end $$;

-- Joins a clan that has room (50 members): true when done.
create or replace function joinClan(player text, clan_id text) returns table(joined boolean) language plpgsql as
$$ begin
   if exists (select 1 from users where id = player and clan is null) and exists (select 1 from clans where id = clan_id)
      and (select count(*) from users where clan = clan_id) < 50 then
       update users set clan = clan_id where id = player;
       return query select true; return;
   end if;
   return query select false;
end $$;

-- Leaves the clan; an owner hands the clan to the member with the most experience, and the last member's leaving ends it.
create or replace function leaveClan(player text) returns table(left_clan text) language plpgsql as
$$ declare clan_id text;
begin
   select clan into clan_id from users where id = player;
   update users set clan = null where id = player;
   if clan_id is not null and exists (select 1 from clans where id = clan_id and owner = player) then
       update clans set owner = (select id from users where clan = clan_id order by exp desc limit 1) where id = clan_id;
       delete from clans where id = clan_id and owner is null;
   end if;
   return query select clan_id;
end $$;
