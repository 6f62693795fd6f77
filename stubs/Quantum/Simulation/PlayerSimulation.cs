// Stand-in for the game's Quantum player systems: creates a player entity with its start setting and moves it from its input (run and jump above a flat floor, no level collision, no combat).
using Photon.Deterministic;
using Quantum.Retimed.Assets;

namespace Quantum
{
	internal static unsafe class PlayerSimulation
	{
		private static readonly FP RunSpeed = 8, JumpSpeed = 12, Gravity = 30, SlotDistance = 4;

		public static Player* Apply(Frame f, SimulationState state, PlayerRef player, PlayerStartSetting setting, int slot)
		{
			Player* p = f.GetPlayer(player);
			if (p == null)
			{
				p = f.CreatePlayer();
				if (p == null) return null;
				p->Fields.PlayerRef = player;
				p->Transform2D.Position = new FPVector2((slot - 2) * SlotDistance, 0);
				p->LocalTime.Scale = FP._1;
				string name = state.Names[(int)player] ?? "";
				p->PlayerSkin.NameLength = System.Math.Min(name.Length, PlayerSkin.MAX_NAME_LENGTH);
				for (int i = 0; i < p->PlayerSkin.NameLength; i++) p->PlayerSkin.Name[i] = name[i];
			}
			p->Fields.DeviceIndex = setting.DeviceIndex;
			p->TeamID.ID = setting.TeamID;
			p->PlayerSkin.BaseSkinID = setting.BaseSkinID;
			p->PlayerSkin.SubSkinID = setting.SubSkinID;
			p->PlayerSkin.ColorID = setting.ColorID;
			return p;
		}

		public static void Move(Frame f)
		{
			PlayerIterator it = f.GetAllPlayers();
			while (it.Next())
			{
				Player* p = it.Current;
				Input* raw = f.GetPlayerInput(p->Fields.PlayerRef);
				UsableInput input = UsableInput.Decode(raw->GameData, raw->UIData);
				FP dt = f.Global->Time.DeltaTime * f.Global->Time.TimeScale * p->LocalTime.Scale;
				p->LocalTime.Time += dt;

				FPVector2 velocity = p->RaycastMovement.Velocity;
				velocity.X = RunSpeed * input.MoveDirection;
				bool grounded = p->Transform2D.Position.Y <= 0;
				if (grounded && input.Jump) velocity.Y = JumpSpeed;
				else if (!grounded) velocity.Y -= Gravity * dt;
				FPVector2 position = p->Transform2D.Position + velocity * dt;
				if (position.Y <= 0)
				{
					position.Y = 0;
					if (velocity.Y < 0) velocity.Y = 0;
				}

				p->Transform2D.Position = position;
				p->RaycastMovement.Velocity = velocity;
				p->RaycastMovement.CollisionState.Below = position.Y <= 0;
				if (input.MoveDirection != 0) p->PlayerAnimation.Direction = input.MoveDirection > 0;
				p->PlayerAnimation.Current.Type = position.Y > 0
					? velocity.Y > 0 ? CharacterAnimationType.Jump : CharacterAnimationType.Fall
					: input.MoveDirection != 0 ? CharacterAnimationType.Run : CharacterAnimationType.Idle;
			}
		}
	}
}
