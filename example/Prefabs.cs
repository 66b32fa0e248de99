// The TileConfigContainer asset and the prefabs it holds (game tiles, head, patrols, hint, balls,
// connections, and the editor's tiles, head and patrols), built in code with blank placeholder
// sprites. One container serves the game and the editor, as the project's single asset does.
using System;
using UnityEngine;

public static partial class Scenes
{
	/// <summary>Tile size (BoxCollider2D.size.x): tile centres are 1.15 of it apart.</summary>
	const float c_fTileSize = 1f;

	static TileConfigContainer s_tileConfig;

	static TileConfigContainer TileConfig()
	{
		if (s_tileConfig != null)
			return s_tileConfig;

		var config = ScriptableObject.CreateInstance<TileConfigContainer>();
		config.name = "TileConfigContainer";
		config.m_fDescreaseByUnit = 0.05f;
		config.m_nNumberSprites = new Sprite[10];
		for (int i = 0; i < 10; i++)
			config.m_nNumberSprites[i] = Sprite.Blank("number_" + i);

		// Indexed by (int)TileType.
		Array types = Enum.GetValues(typeof(TileType));
		config.m_tileConfiguration = new TileTypeConfig[types.Length];
		foreach (TileType type in types)
		{
			config.m_tileConfiguration[(int)type] = new TileTypeConfig
			{
				m_eTileType = type,
				m_sprite = Sprite.Blank("tile_" + type.ToString().ToLower()),
				m_spriteLit = Sprite.Blank("tile_" + type.ToString().ToLower() + "_lit"),
			};
		}
		config.m_completeSprite = Sprite.Blank("tile_complete");
		config.m_emptySprite = Sprite.Blank("tile_empty");
		config.m_explodeFireballColor = new Color(1f, 0.45f, 0.1f, 1f);
		config.m_explodeIceballColor = new Color(0.4f, 0.8f, 1f, 1f);

		TileConnection tileConnection = Connection("Trail", false);
		TileConnection patrolConnection = Connection("PatrolTrail", true);

		config.m_gameTile = GameTile<TileController>("GameTile", "tile_simple", tileConnection, patrolConnection);
		config.m_gameEmptyTile = GameTile<TileEmptyController>("EmptyTile", "tile_empty", tileConnection, patrolConnection);
		config.m_gameStartTile = GameTile<TileStartController>("StartTile", "tile_start", tileConnection, patrolConnection);

		TileHeartController heart = GameTile<TileHeartController>("HeartTile", "ring_of_fire", tileConnection, patrolConnection);
		heart.m_iconSprite = SpriteChild("Icon", heart.transform, "heart", -0.1f);
		heart.m_ringOfFire = Sprite.Blank("ring_of_fire");
		config.m_gameHeartTile = heart;

		TileBombController bomb = GameTile<TileBombController>("BombTile", "tile_bomb", tileConnection, patrolConnection);
		bomb.m_numberSprite = SpriteChild("Number", bomb.transform, "number_0", -0.1f);
		bomb.m_number2Sprite = SpriteChild("Number2", bomb.transform, "number_0", -0.1f);
		bomb.m_numberSprite.transform.localPosition = new Vector3(-0.15f, 0, -0.1f);
		bomb.m_number2Sprite.transform.localPosition = new Vector3(0.15f, 0, -0.1f);
		config.m_gameBombTile = bomb;

		TileTeleportController teleport = GameTile<TileTeleportController>("TeleportTile", "tile_teleport", tileConnection, patrolConnection);
		teleport.m_otherPortal = SpriteChild("OtherPortal", teleport.transform, "portal", -0.05f);
		config.m_teleportTile = teleport;

		config.m_headPrefab = HeadPrefab();
		config.m_hintPrefab = HintPrefab();
		config.m_fireballPrefab = Ball<FireballElement>("Fireball");
		config.m_eyeBallPrefab = Ball<EyeBall>("EyeBall", "ball_eye");
		DiscoBall disco = Ball<DiscoBall>("DiscoBall");
		disco.m_starAnim = Child("Stars", disco.transform).AddComponent<ParticleSystem>();
		config.m_discoBallPrefab = disco;

		config.m_gameEnemyPatrolPrefab = Patrol<EnemyPatrol>("Patrol", "patrol");
		PackmanEnemyPatrol packman = Patrol<PackmanEnemyPatrol>("Packman", "packman_open");
		packman.m_mouthOpened = Sprite.Blank("packman_open");
		packman.m_mouthClosed = Sprite.Blank("packman_closed");
		config.m_gamePackmanPatrolPrefab = packman;

		// The editor's prefabs. The plain editor tile's name also prefixes the game tiles' names.
		TileConnection editorPatrolConnection = Connection("EditorPatrolTrail", true);
		TileConnection editorBallConnection = Connection("EditorTrail", false);
		config.m_editorTile = EditorTilePrefab<EditorTile>("Tile", "tile_start", null, editorPatrolConnection, editorBallConnection);
		config.m_editorHeartTile = EditorTilePrefab<EditorTileHeart>("HeartTile", "ring_of_fire", "tile_target", editorPatrolConnection, editorBallConnection);
		config.m_editorTeleportTile = EditorTilePrefab<EditorTeleportTile>("TeleportTile", "portal", "tile_teleport", editorPatrolConnection, editorBallConnection);

		GameObject editorHead = Host.NewPrefab("EditorHead");
		EditorHead head = editorHead.AddComponent<EditorHead>();
		head.m_headImage = SpriteChild("Image", editorHead.transform, "editor_head", -1f);
		config.m_editorHeadPrefab = head;

		config.m_editorEnemyPatrolPrefab = EditorPatrol<EditorEnemyPatrol>("EditorPatrol", "patrol");
		config.m_editorPackmanPatrolPrefab = EditorPatrol<EditorPackmanEnemyPatrol>("EditorPackman", "packman_open");

		return s_tileConfig = config;
	}

	/// <summary>A game tile: the tile sprite (the bomb keeps the prefab's), win flash, ripple and
	/// embers, and the "Collider" child (box collider, TileHandler for taps) that holds the ball and
	/// the trails.</summary>
	static T GameTile<T>(string name, string sprite, TileConnection tileConnection, TileConnection patrolConnection) where T : TileController
	{
		GameObject root = Host.NewPrefab(name);
		T tile = root.AddComponent<T>();
		tile.m_tileSprite = SpriteChild("Sprite", root.transform, sprite);
		tile.m_winSprite = SpriteChild("Win", root.transform, "tile_win", 0.1f);
		tile.m_ripple = SpriteChild("Ripple", root.transform, "ripple", -0.1f);
		tile.m_emberParticles = Child("Embers", root.transform).AddComponent<ParticleSystem>();

		GameObject collider = Child("Collider", root.transform);
		tile.m_collider = collider.transform;
		tile.m_boxCollider = collider.AddComponent<BoxCollider2D>();
		tile.m_boxCollider.size = new Vector2(c_fTileSize, c_fTileSize);
		SetField(collider.AddComponent<TileHandler>(), "m_gameTile", tile);

		tile.m_connectionTilePrefab = tileConnection;
		tile.m_connectionPatrolPrefab = patrolConnection;
		return tile;
	}

	/// <summary>A trail between tiles: a sliced sprite stretched through its size.</summary>
	static TileConnection Connection(string name, bool bPatrol)
	{
		GameObject root = Host.NewPrefab(name);
		SpriteRenderer renderer = root.AddComponent<SpriteRenderer>();
		renderer.sprite = Sprite.Blank(bPatrol ? "patrol_trail" : "trail");
		renderer.size = new Vector2(0.3f, 0f);
		TileConnection connection = root.AddComponent<TileConnection>();
		connection.m_bIsDogTrajectory = bPatrol;
		return connection;
	}

	/// <summary>The head: glow, the ball (with its eye lid) and the input collider that takes the
	/// drags, in front of the tiles.</summary>
	static Head HeadPrefab()
	{
		GameObject root = Host.NewPrefab("Head");
		Head head = root.AddComponent<Head>();
		head.m_glow = SpriteChild("Glow", root.transform, "head_glow");
		GameObject actual = Child("Ball", root.transform);
		head.m_actualHeadTransform = actual.transform;
		head.m_baseBall = SpriteChild("Base", actual.transform, "head_ball");
		head.m_eyeLid = SpriteChild("EyeLid", actual.transform, "head_eyelid", -0.05f);

		GameObject input = Child("Input", root.transform);
		input.AddComponent<BoxCollider2D>().size = new Vector2(c_fTileSize, c_fTileSize);
		head.m_inputCollider = input.transform;
		head.m_swipeController = input.AddComponent<HeadSwipeController>();
		return head;
	}

	static HintElement HintPrefab()
	{
		GameObject root = Host.NewPrefab("Hint");
		HintElement hint = root.AddComponent<HintElement>();
		GameObject scaled = Child("Root", root.transform, 0, 0, -1.5f);
		hint.m_rootTransform = scaled.transform;
		hint.m_spriteRenderer = SpriteChild("Finger", scaled.transform, "hint_finger");
		hint.m_spriteRenderer.color = new Color(1f, 1f, 1f, 0f);
		return hint;
	}

	static T Ball<T>(string name, string sprite = "ball") where T : FireballElement
	{
		GameObject root = Host.NewPrefab(name);
		T ball = root.AddComponent<T>();
		ball.m_baseSprite = SpriteChild("Base", root.transform, sprite, -0.3f);
		ball.m_glowSprite = SpriteChild("Glow", root.transform, sprite + "_glow", -0.25f);
		return ball;
	}

	static T Patrol<T>(string name, string sprite) where T : EnemyPatrol
	{
		GameObject root = Host.NewPrefab(name);
		T patrol = root.AddComponent<T>();
		patrol.m_glowSprite = SpriteChild("Glow", root.transform, "patrol_glow", -0.5f);
		patrol.m_baseSprite = SpriteChild("Base", root.transform, sprite, -0.6f);
		return patrol;
	}

	/// <summary>An editor tile: tile and icon sprites (the heart and teleport tiles keep the prefab's), and the "Collider" child whose EditorTileHandle
	/// cycles the type on a click.</summary>
	static T EditorTilePrefab<T>(string name, string sprite, string icon, TileConnection patrolConnection, TileConnection ballConnection) where T : EditorTile
	{
		GameObject root = Host.NewPrefab(name);
		T tile = root.AddComponent<T>();
		tile.m_tileSprite = SpriteChild("Sprite", root.transform, sprite);
		tile.m_iconSprite = SpriteChild("Icon", root.transform, icon, -0.1f);
		GameObject collider = Child("Collider", root.transform);
		tile.m_boxCollider = collider.AddComponent<BoxCollider2D>();
		tile.m_boxCollider.size = new Vector2(c_fTileSize, c_fTileSize);
		SetField(collider.AddComponent<EditorTileHandle>(), "m_editorTile", tile);
		tile.m_connectionPatrolPrefab = patrolConnection;
		tile.m_connectionBallPrefab = ballConnection;
		return tile;
	}

	/// <summary>An editor patrol: a drag on its input collider selects it. The collider sits behind
	/// the tiles, so it is hit only while the tiles' input is off (right after a patrol is created).</summary>
	static T EditorPatrol<T>(string name, string sprite) where T : EditorEnemyPatrol
	{
		GameObject root = Host.NewPrefab(name);
		T patrol = root.AddComponent<T>();
		SpriteChild("Image", root.transform, sprite, -0.6f);
		GameObject input = Child("Input", root.transform, 0, 0, 0.5f);
		input.AddComponent<BoxCollider2D>().size = new Vector2(c_fTileSize, c_fTileSize);
		patrol.m_inputCollider = input.transform;
		patrol.m_swipeController = input.AddComponent<HeadSwipeController>();
		return patrol;
	}
}
